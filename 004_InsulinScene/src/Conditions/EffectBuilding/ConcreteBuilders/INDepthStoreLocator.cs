/*
 * Always returns the one depth-store feeder given at construction, whatever the entity id or LOD
 * script. It is marked updateable and not changing in batch, so every entity using this locator
 * shares that feeder.
 */
using System.Collections.Generic;

using SyveVel.Script;
using SyveVel.Effects;
using SyveVel.Environment.Light.Shadows.Coords.Projection;

using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INDepthStoreLocator<D> : INFeederLocator<D>
    {
        private BCDepthStoreFeeder depthStoreFeeder;

        public INDepthStoreLocator(BCDepthStoreFeeder depthStoreFeeder)
        {
            this.depthStoreFeeder = depthStoreFeeder;
        }
        public string getFeederName()
        {
            return "depthStore";
        }

        public void locateFeederData(string entityId, BCPropertyScript lodScript,
            out bool changesInBatch, out BCEffectFeeder feeder, out string feederType,
            out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;

            feeder = this.depthStoreFeeder;
            feederType = INFeederUpdaterTypes.UPDATEABLE;
            // No updaters are returned, so nothing is updated per part for this feeder.
            updaters = new List<INFeederUpdater<D>>(); ;
        }
    }
}
