/*
 * Builds a new texture feeder on each call, binding the sampler shared by this locator under
 * "tex". It ignores the entity id and LOD script and returns the feeder as updateable, not
 * batched, with no updaters.
 */
using System.Collections.Generic;

using SyveVel.Script;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;

using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INTextureFeederLocator<D> : INFeederLocator<D>
    {
        private BCSampler tex;

        public INTextureFeederLocator(BCSampler tex)
        {
            this.tex = tex;
        }
        public string getFeederName()
        {
            return "Texture";
        }

        public void locateFeederData(string entityId, BCPropertyScript lodScript,
            out bool changesInBatch, out BCEffectFeeder feeder, out string feederType,
            out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;

            BCTextureFeeder f = new BCTextureFeeder();

            // The name "tex" matches the one INTextureBuilder registers before it resolves the
            // function, so this feeder fills the same sampler slot.
            f.addSampler("tex", tex);

            feeder = f;
            feederType = INFeederUpdaterTypes.UPDATEABLE;
            updaters = new List<INFeederUpdater<D>>(); ;
        }
    }
}
