/*
 * Holds the effect's "finalTransforms" parameter, looked up once so each feed can set it without
 * another name lookup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;

namespace SyveVel.Dynamic.Skinned
{
    public class BCSkinnedMeshFeederParameters
    {
        public EffectParameter finalTransformsParameter;

        public BCSkinnedMeshFeederParameters(BCEffect effect)
        {
            this.finalTransformsParameter = effect.getEffect().Parameters["finalTransforms"];
        }
    }

}
