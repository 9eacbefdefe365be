using SyveVel.Effects;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Dynamic.Skinned
{
    public class BCInstancedSkinnedMeshTextureFeederParameters
    {
        /// <summary>
        /// <see cref="BCEffect"/> parameter to feed the poses to the shader. Transparent to the user.
        /// </summary>
        public EffectParameter posesParameter;
        /// <summary>
        /// <see cref="BCEffect"/> parameter to feed the animation texture
        /// </summary>
        public EffectParameter animationTextureParameter;
        /// <summary>
        /// <see cref="BCEffect"/> parameter that holds the UV step in the animation texture between bones of an animation
        /// </summary>
        public EffectParameter boneStepParameter;
        /// <summary>
        /// <see cref="BCEffect"/> parameter that holds the UV step in the animation texture between matrix components of a bone
        /// </summary>
        public EffectParameter componentStepParameter;
               
        public BCInstancedSkinnedMeshTextureFeederParameters(BCEffect effect)
        {
            //Parameters.
            posesParameter = effect.getEffect().Parameters["poses"];
            animationTextureParameter = effect.getEffect().Parameters["animationTexture"];
            boneStepParameter = effect.getEffect().Parameters["boneStep"];
            componentStepParameter = effect.getEffect().Parameters["componentStep"];

        }
    }
}
