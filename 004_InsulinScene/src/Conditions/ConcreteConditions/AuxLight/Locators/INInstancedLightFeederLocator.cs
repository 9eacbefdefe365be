/*
 * Hands out one instanced-light feeder per entity id, creating it on first request with the
 * configured buffer size and caching it, so every later lookup for that entity gets the same
 * feeder. locateFeederData reports that shared feeder as an instanced feeder that does not change
 * in batch, and pairs it with a newly built aux-light updater bound to the same feeder.
 */
using System.Collections.Generic;

using SyveVel.Script;
using SyveVel.Effects;
using SyveVel.Environment.Light;
using SyveVel.Util;

using Insulin.Scene.Object;
using Insulin.Scene.Conditions.Model;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight.Locators
{
    public class INInstancedLightFeederLocator<D> : INFeederLocator<D>
    {
        public const string AUX_INSTANCED_LIGHT = "aux.instanced.light";

        /// <summary>
        /// Capacity handed to every BCInstancingLights this locator creates; it is fixed once the
        /// locator is constructed.
        /// </summary>
        private int bufferSize;

        //Collections
        Dictionary<string, BCInstancingLights>
            instancedLightsByEntity = new Dictionary<string, BCInstancingLights>();

        //Constructor
        public INInstancedLightFeederLocator(int bufferSize)
        {
            this.bufferSize = bufferSize;
        }

        //Feeder name
        public string getFeederName()
        {
            return AUX_INSTANCED_LIGHT;
        }

        //Locator
        public void locateFeederData(string entityId, BCPropertyScript lodScript,
            out bool changesInBatch, out BCEffectFeeder feeder, out string feederType,
            out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;

            // Repeated calls with the same entity id return the same object, so all updaters for
            // that entity feed one shared instancing buffer.
            BCInstancingLights instancedLights = getInstancedLight(entityId);

            feeder = instancedLights;
            feederType = INFeederUpdaterTypes.INSTANCED;
            // A new list and updater are built on each call, but every updater for an entity wraps
            // that entity's single cached feeder.
            updaters = new List<INFeederUpdater<D>>();
            updaters.Add(new INInstancedAuxLightFeederUpdater<D>(instancedLights));
        }

        //Locator implementation
        private BCInstancingLights getInstancedLight(string entityId)
        {
            // The lock makes the lookup and the insert one step, so two threads asking for a new
            // id cannot both create a feeder and both call Add, which would throw on the duplicate
            // key.
            lock (this)
            {
                BCInstancingLights instancedLights =
                    BCGeneralUtil.getValues(instancedLightsByEntity, entityId);

                if (instancedLights == null)
                {
                    instancedLights = new BCInstancingLights(bufferSize, new string[] { "a" },
                        true, false);

                    instancedLightsByEntity.Add(entityId, instancedLights);
                }

                return instancedLights;
            }
        }
    }
}
