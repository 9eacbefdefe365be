/*
 * Feeds skinning data into an effect. It creates the effect's BCSkinnedMeshFeederParameters on
 * first use and caches it in the effect's parameter list at this feeder's global slot, then sets
 * it from the caller's "skinned.finalTransforms" matrices on every feed.
 */
using SyveVel.Effects;

namespace SyveVel.Dynamic.Skinned
{
    public class BCSkinnedMeshFeeder : BCEffectFeeder
    {
        public BCSkinnedMeshFeeder()
            : base()
        {
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            BCSkinnedMeshFeederParameters skinnedParameters = (BCSkinnedMeshFeederParameters)effect.getParametersList()[this.getGlobalPosition()];
            if (skinnedParameters == null)
            {
                skinnedParameters = new BCSkinnedMeshFeederParameters(effect);

                effect.getParametersList()[this.getGlobalPosition()] = skinnedParameters;
            }

            skinnedParameters.finalTransformsParameter.SetValue((Microsoft.Xna.Framework.Matrix[])caller.getFeedParameter("skinned.finalTransforms"));
        }
    }
}
