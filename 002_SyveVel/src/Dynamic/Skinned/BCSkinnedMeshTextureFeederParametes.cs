/*
 * Holds the four parameter handles the skinned texture feeder sets, each looked up by name once
 * from the wrapped effect. A name the effect does not declare leaves that field null.
 */
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;

namespace SyveVel.Dynamic.Skinned
{
	public class BCSkinnedMeshTextureFeederParametes
	{
		public EffectParameter posesParameter;
		public EffectParameter animationTextureParameter;
		public EffectParameter boneStepParameter;
		public EffectParameter componentStepParameter;
		
		public BCSkinnedMeshTextureFeederParametes (BCEffect effect)
		{
			posesParameter = effect.getEffect ().Parameters ["poses"];
			animationTextureParameter = effect.getEffect ().Parameters ["animationTexture"];
			boneStepParameter = effect.getEffect ().Parameters ["boneStep"];
			componentStepParameter = effect.getEffect ().Parameters ["componentStep"];
		}
	}
}
