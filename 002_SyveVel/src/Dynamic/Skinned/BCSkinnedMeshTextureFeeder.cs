/*
 * Feeds a skinned-mesh effect with the caller's pose coordinates and with the animation texture of
 * the set given through setAnimationSet, which must be called before feed. Parameter handles are
 * looked up once per effect and cached in the effect's parameter list slot at this feeder's global
 * position.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Effects;
using SyveVel.Environment.Animation;

	namespace SyveVel.Dynamic.Skinned
	{
		public class BCSkinnedMeshTextureFeeder : BCEffectFeeder
		{
			public const string INSTANCED_SKINNING_MESH_PROGRAM = "Actuator.Skinned.SkinnedMeshTexturedInstanced";
			private BCAnimationSetBase animationSet;
			
			public BCSkinnedMeshTextureFeeder ()
			{
			}
			
			public void setAnimationSet(BCAnimationSetBase animationSet) {
				this.animationSet = animationSet;
			}
			
			public override void  feed (BCEffect effect, BCParameterHolder caller)
			{
				BCSkinnedMeshTextureFeederParametes parameters = (BCSkinnedMeshTextureFeederParametes)effect.getParametersList()[this.getGlobalPosition()];

				
				if (parameters == null) {
					parameters = new BCSkinnedMeshTextureFeederParametes (effect);
					effect.getParametersList () [this.getGlobalPosition ()] = parameters;
				}

				// The caller must store a Vector2[] under this key, otherwise the cast throws.
				Vector2[] poses = (Vector2[])caller.getFeedParameter ("skinned.posesOnTexture");
				parameters.posesParameter.SetValue (poses);
				parameters.animationTextureParameter.SetValue (animationSet.animationTexture);
				// Steps are in normalized texture coordinates: width 256 gives boneStep 4/256 =
				// 0.015625 and componentStep 1/256 = 0.00390625.
				parameters.boneStepParameter.SetValue(4.0f/animationSet.animationTexture.Width);
				parameters.componentStepParameter.SetValue(1.0f/animationSet.animationTexture.Width);
			}
		}
	}
