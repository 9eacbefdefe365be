/*
 * Holds one shadow projection matrix per shadow-map viewport and hands them, with each viewport's
 * texture coordinates, to shader effects. setShadowProjection stores a matrix in its slot, passes
 * it to the depth feeder and switches the device to that viewport. The coords generator later
 * writes the whole matrix and tex-coord arrays to the effect's "projections" and
 * "projectionTexCoords" parameters. It caches those parameter lookups in the effect's parameter
 * list at its global position, and its viewport count is the "BufferSize" adapt parameter, which
 * round-trips through a string descriptor. A second feeder carries a single light prefix as its
 * "Prefixes" adapt parameter and descriptor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Util.Drawing.Viewports;

namespace SyveVel.Environment.Light.Shadows.Coords.Projection{
	public class BCLightDrawer_Direct : BCLightDrawer{

		private Matrix[] shadowProjections;
		private Vector4[] viewportTexCoords;

		public BCLightDrawer_Direct(int mapSize, BCViewportDivider viewportDivider, int separationInPixels) : base(mapSize, viewportDivider, separationInPixels){
			// One slot per viewport; setShadowProjection rejects indices at or past this length.
			shadowProjections = new Matrix[viewportManager.getViewportCount()];
			viewportTexCoords = viewportManager.getTexCoords();
		}

		/// <summary>
		/// Returns false for an index past the slots, or when the viewport manager has no data for
		/// it; in that second case the matrix has already been stored and passed to the depth
		/// feeder.
		/// </summary>
		public bool setShadowProjection(GraphicsDevice device, Matrix projectionMatrix, int viewportIndex){
			if(viewportIndex >= shadowProjections.Length){
				return false;
			}

			shadowProjections[viewportIndex] = projectionMatrix;
			depthFeeder.currentProjection = projectionMatrix;

			BCViewport viewport;

			if(viewportManager.getViewportData(viewportIndex, out viewport)){
				device.Viewport = viewport.viewport;

				return true;
			}

			return false;
		}

		public Matrix[] getShadowProjections(){
			return shadowProjections;
		}

		public Vector4[] getViewportTexCoords(){
			return viewportTexCoords;
		}

		public BCProjectionCoordsGenerator_Direct getCoordsGenerator(){
			return new BCProjectionCoordsGenerator_Direct(this);
		}
	}

	public class BCProjectionCoordsGenerator_DirectParameters{
		
		public EffectParameter projectionsParameter;
		public EffectParameter projectionTexCoordsParameter;

		public BCProjectionCoordsGenerator_DirectParameters(BCEffect effect){
			projectionsParameter = effect.getEffect().Parameters["projections"];
			projectionTexCoordsParameter = effect.getEffect().Parameters["projectionTexCoords"];
		}
	}
	public class BCProjectionCoordsGenerator_Direct : BCEffectFeeder{

		private BCLightDrawer_Direct drawer;
		private int vpDivisionCount;

		public BCProjectionCoordsGenerator_Direct(){}
		public BCProjectionCoordsGenerator_Direct(BCLightDrawer_Direct drawer){
			this.drawer = drawer;
			this.vpDivisionCount = drawer.getShadowProjections().Length;
		}

		public override void feed(BCEffect effect, BCParameterHolder caller){
			// The first feed for an effect finds null here and builds the parameter lookups once;
			// later feeds reuse them.
			BCProjectionCoordsGenerator_DirectParameters parameters = (BCProjectionCoordsGenerator_DirectParameters)effect.getParametersList()[getGlobalPosition()];

			if(parameters == null){
				parameters = new BCProjectionCoordsGenerator_DirectParameters(effect);

				effect.getParametersList()[getGlobalPosition()] = parameters;
			}

			parameters.projectionsParameter.SetValue(drawer.getShadowProjections());
			parameters.projectionTexCoordsParameter.SetValue(drawer.getViewportTexCoords());
		}

		public override object getAdaptParameters(string strategyId){
			if(strategyId.Equals("BufferSize")){
				return vpDivisionCount;
			}

			return null;
		}

		public override string generateAdaptParametersDescriptor(){
			return vpDivisionCount.ToString();
		}

		public override void processAdaptParametersDescriptor(string descriptor){
			vpDivisionCount = int.Parse(descriptor);
		}
	}

	public class BCSingleLightParameterSetter : BCEffectFeeder{
		
		private string[] lightPrefixes;

		public BCSingleLightParameterSetter(){}
		public BCSingleLightParameterSetter(string lightPrefix){
			lightPrefixes = new string[]{lightPrefix};
		}

		public override void feed(BCEffect effect, BCParameterHolder caller){
			
		}

		public override object getAdaptParameters(string strategyId){
			if(strategyId.Equals("Prefixes")){
				return lightPrefixes;
			}

			return null;
		}

		public override string generateAdaptParametersDescriptor(){
			return lightPrefixes[0];
		}

		public override void processAdaptParametersDescriptor(string descriptor){
			lightPrefixes = new string[]{descriptor};
		}
	}
}
