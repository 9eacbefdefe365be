/*
 * Gives each entity its own instanced-transform feeder, built with the count the builder read from
 * the script, together with one updater bound to that same feeder. It reports itself under the
 * builder's NAME constant. The entity id and the LOD script are ignored, so every entity gets an
 * identical setup.
 */
using System.Collections.Generic;
using SyveVel.Environment.Light.NormalMap;
using SyveVel.Environment.Texture.Feeder;
using Microsoft.Xna.Framework.Content;
using SyveVel.Script;
using SyveVel.Effects;
using SyveVel.Dynamic;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INInstancedTransformLocator<D> : INFeederLocator<D>
    {
        /// <summary>
        /// The amount of instanced matrices for instanced drawing.
        /// </summary>
        private int instanceCount;

        /// <summary>
        /// Initialization constructor.
        /// </summary>
        public INInstancedTransformLocator(int instanceCount)
        {
            this.instanceCount = instanceCount;
        }

        /// <summary>
        /// Retrieves the feeder name.
        /// </summary>
        public string getFeederName()
        {
            return INInstancedTransformBuilder<D>.NAME;
        }

        /// <summary>
        /// Retrieves an instance of the feeder.
        /// </summary>
        public void locateFeederData(string entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder,
            out string feederType, out List<INFeederUpdater<D>> updaters)
        {
            // A new feeder is made on every call, so entities never collect transforms into one
            // feeder. The updater receives this exact instance, so the transforms it adds during
            // update end up in the feeder returned here.
            BCInstancedTransformFeeder instancedTransformFeeder = new BCInstancedTransformFeeder(instanceCount);

            changesInBatch = false;
            feeder = instancedTransformFeeder;
            // The tag "instanced" is the same string that INInstancedTransformUpdater.getType
            // returns. changesInBatch is false for this feeder.
            feederType = "instanced";
            updaters = new List<INFeederUpdater<D>>();
            updaters.Add(new INInstancedTransformUpdater<D>(instancedTransformFeeder));
        }
    }
}
