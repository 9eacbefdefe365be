using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Effects.Composer.Engine.FunctionStrategies.Removable;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Util;
using SyveVel.Util.Drawing.Viewports;

namespace SyveVel.Environment.Light.Shadows.Coords.Projection{
	/// <summary>
	/// Draws several point lights into one shared shadow map, one viewport each, handed out in
	/// order after reset. The last viewport is never drawn on: it stays cleared and is where
	/// lights without a slot this frame read from, so they cast no shadow.
	/// </summary>
	public class BCLightDrawer_Point : BCLightDrawer{

		private Vector4[] viewportTexCoords;
		private int nextViewport;

		public BCLightDrawer_Point(int mapSize, BCViewportDivider viewportDivider, int separationInPixels) : base(mapSize, viewportDivider, separationInPixels){
			viewportTexCoords = viewportManager.getTexCoords();
		}

		/// <summary>
		/// All viewports but the empty one.
		/// </summary>
		public int getDrawableLightCount(){
			return viewportManager.getViewportCount() - 1;
		}

		public Vector4 getEmptyLightTexCoords(){
			return viewportTexCoords[viewportTexCoords.Length - 1];
		}

		/// <summary>
		/// Starts handing out viewports from the first one again.
		/// </summary>
		public void reset(){
			nextViewport = 0;
		}

		/// <summary>
		/// Takes the next free viewport for a light. completeOrEmpty is false, with the empty
		/// coordinates, when all drawable viewports are taken.
		/// </summary>
		public void setShadowProjection(GraphicsDevice device, Matrix projectionMatrix, out bool completeOrEmpty, out Vector4 shadowMapCoords){
			BCViewport viewport;
			if(nextViewport < getDrawableLightCount() && viewportManager.getViewportData(nextViewport, out viewport)){
				depthFeeder.currentProjection = projectionMatrix;
				device.Viewport = viewport.viewport;
				shadowMapCoords = viewportTexCoords[nextViewport];
				nextViewport++;
				completeOrEmpty = true;
				return;
			}

			shadowMapCoords = getEmptyLightTexCoords();
			completeOrEmpty = false;
		}

		/// <summary>
		/// One light over the whole map, as when a light's own cache is rendered.
		/// </summary>
		public void setCompleteViewport(GraphicsDevice device, Matrix projectionMatrix){
			depthFeeder.currentProjection = projectionMatrix;
			device.Viewport = getViewport();
		}

		public void setDefaultViewport(GraphicsDevice device){
			device.Viewport = getViewport();
		}

		/// <summary>
		/// A map to start the depth store from; null draws without one.
		/// </summary>
		public void setMapForDepthStore(Texture2D map, GraphicsDevice device){
			depthFeeder.currentMap = map;
			depthFeeder.useMap = map != null;
		}
	}

	public class BCProjectionCoordsGenerator_PointParameters{

		public EffectParameter projectionsParameter;
		public EffectParameter projectionTexCoordsParameter;
		public EffectParameter lightVectorsParameter;
		public EffectParameter lightColorsParameter;
		public EffectParameter lightSpotsParameter;
		public EffectParameter shadowMaskParameter;

		public BCProjectionCoordsGenerator_PointParameters(BCEffect effect){
			projectionsParameter = effect.getEffect().Parameters["pointProjections"];
			projectionTexCoordsParameter = effect.getEffect().Parameters["pointProjectionTexCoords"];
			lightVectorsParameter = effect.getEffect().Parameters["pointLightVectors"];
			lightColorsParameter = effect.getEffect().Parameters["pointLightColors"];
			lightSpotsParameter = effect.getEffect().Parameters["pointLightSpots"];
			shadowMaskParameter = effect.getEffect().Parameters["shadowMask"];
		}
	}

	/// <summary>
	/// Feeds the shadow projections, map coordinates and light data of the point lights that may
	/// reach one object (simultaneousLightsObject of them, of which simultaneousLightsPixel are
	/// lit per pixel). The light colors and spot directions are fed only when asked for; the
	/// shader parts of the others are removed.
	/// </summary>
	public class BCProjectionCoordsGenerator_Point : BCEffectFeeder{

		private int simultaneousLightsObject;
		private int simultaneousLightsPixel;
		private bool useDiff;
		private bool useSpot;
		private string[] toRemove;

		private Matrix[] projections;
		private Vector4[] texCoords;
		private Vector4[] lightVectors;
		private Vector4[] lightColors;
		private Vector4[] lightSpots;

		private Texture2D shadowMask;
		private Dictionary<string, BCSampler> samplers = new Dictionary<string, BCSampler>();

		public BCProjectionCoordsGenerator_Point(){}
		public BCProjectionCoordsGenerator_Point(int simultaneousLightsObject, int simultaneousLightsPixel, bool useDiff, bool useSpot){
			this.simultaneousLightsObject = simultaneousLightsObject;
			this.simultaneousLightsPixel = simultaneousLightsPixel;
			this.useDiff = useDiff;
			this.useSpot = useSpot;
			this.toRemove = BCRemovableFunctionStrategy.constructToRemove(new BCPair<string,bool>("diff", useDiff), new BCPair<string,bool>("spot", useSpot));

			projections = new Matrix[simultaneousLightsObject];
			texCoords = new Vector4[simultaneousLightsObject];
			lightVectors = new Vector4[simultaneousLightsObject];
			lightColors = new Vector4[simultaneousLightsObject];
			lightSpots = new Vector4[simultaneousLightsObject];
		}

		public void setShadowMask(Texture2D shadowMask, BCSampler sampler){
			this.shadowMask = shadowMask;
			samplers["shadowMask"] = sampler;
		}

		/// <summary>
		/// Copies up to simultaneousLightsObject lights; a null light gets range 0, which the
		/// shader skips.
		/// </summary>
		public void setPotentialLights(Matrix[] lightProjections, Vector4[] lightTexCoords, BCBasicLight[] lightsData){
			for(int i = 0; i < projections.Length; i++){
				projections[i] = i < lightProjections.Length ? lightProjections[i] : Matrix.Identity;
				texCoords[i] = i < lightTexCoords.Length ? lightTexCoords[i] : Vector4.Zero;
				BCBasicLight light = i < lightsData.Length ? lightsData[i] : null;
				if(light == null){
					lightVectors[i] = Vector4.Zero;
					continue;
				}
				lightVectors[i] = new Vector4(light.getLightVector(), light.range);
				lightColors[i] = light.diff.ToVector4();
				lightSpots[i] = new Vector4(light.spotDirection, 0);
			}
		}

		public override void feed(BCEffect effect, BCParameterHolder caller){
			BCProjectionCoordsGenerator_PointParameters parameters = (BCProjectionCoordsGenerator_PointParameters)effect.getParametersList()[getGlobalPosition()];

			if(parameters == null){
				parameters = new BCProjectionCoordsGenerator_PointParameters(effect);
				effect.getParametersList()[getGlobalPosition()] = parameters;
			}

			parameters.projectionsParameter.SetValue(projections);
			parameters.projectionTexCoordsParameter.SetValue(texCoords);
			parameters.lightVectorsParameter.SetValue(lightVectors);
			if(useDiff){
				parameters.lightColorsParameter.SetValue(lightColors);
			}
			if(useSpot){
				parameters.lightSpotsParameter.SetValue(lightSpots);
			}
			if(shadowMask != null){
				parameters.shadowMaskParameter.SetValue(shadowMask);
			}
		}

		/// <summary>
		/// BufferSize is the lights per object, PixelLights those lit per pixel; other ids give
		/// null.
		/// </summary>
		public override object getAdaptParameters(string strategyId){
			if(strategyId.Equals("BufferSize")){
				return simultaneousLightsObject;
			}
			if(strategyId.Equals("PixelLights")){
				return simultaneousLightsPixel;
			}
			if(strategyId.Equals("ToRemove")){
				return toRemove;
			}
			if(strategyId.Equals("Tex")){
				return samplers;
			}
			return null;
		}

		/// <summary>
		/// "objectLights!pixelLights!toRemove", the removed names joined by '_'.
		/// </summary>
		public override string generateAdaptParametersDescriptor(){
			return simultaneousLightsObject + "!" + simultaneousLightsPixel + "!" + String.Join("_", toRemove);
		}

		public override void processAdaptParametersDescriptor(string descriptor){
			string[] parameters = descriptor.Split('!');
			simultaneousLightsObject = int.Parse(parameters[0]);
			simultaneousLightsPixel = int.Parse(parameters[1]);
			toRemove = parameters[2].Length == 0 ? new string[0] : parameters[2].Split('_');
		}
	}
}
