/*
 * For each entity, creates a fresh instanced color set sized to the count given at construction.
 * It returns that set as an "instanced" feeder, together with one updater that writes into it.
 * Batches are never reported as changing.
 */
using System.Collections.Generic;
using SyveVel.Script;
using SyveVel.Effects;
using SyveVel.Environment;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INInstancedColorLocator<D> : INFeederLocator<D>
    {
        private int instanceCount;

        public INInstancedColorLocator(int instanceCount)
        {
            this.instanceCount = instanceCount;
        }

        public string getFeederName() { return "InstancedColor"; }

        public void locateFeederData(string entityId, SyveVel.Script.BCPropertyScript lodScript,
            out bool changesInBatch, out SyveVel.Effects.BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;
            // A new set for each located entity keeps entities from sharing color buffers.
            BCInstancedColorSet colorSet = new BCInstancedColorSet(instanceCount);
            feeder = colorSet;
            feederType = "instanced";
            updaters = new List<INFeederUpdater<D>>();
            updaters.Add(new INInstancedColorUpdater<D>(colorSet));
        }
    }
}
