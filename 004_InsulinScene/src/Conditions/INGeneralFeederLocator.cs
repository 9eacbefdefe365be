/*
 * A configurable feeder locator. Callers set a feeder factory, optionally a feeder type, and
 * updater factories. Each locate call then builds a new feeder from the LOD script and one updater
 * per registered factory, all bound to that feeder.
 */
using System.Collections.Generic;
using SyveVel.Script;
using SyveVel.Effects;

namespace Insulin.Scene.Conditions
{
    public class INGeneralFeederLocator<D> : INFeederLocator<D>
    {
        /// <summary>
        /// The type reported for located feeders unless setFeederType replaces it.
        /// </summary>
        private string feederType = "updateable";
        private string feederName;
        private INFeederFactory feederFactory;
        private List<INFeederUpdaterFactory<D>> updaterFactories = new List<INFeederUpdaterFactory<D>>();

        public INGeneralFeederLocator(string feederName)
        {
            this.feederName = feederName;
        }

        public void setFeederType(string type) { feederType = type; }

        public void setFeederFactory(INFeederFactory feederFactory) { this.feederFactory = feederFactory; }

        public void addUpdaterFactory(INFeederUpdaterFactory<D> factory) { updaterFactories.Add(factory); }

        public string getFeederName() { return feederName; }

        public void locateFeederData(string entityId, BCPropertyScript lodScript,
            out bool changesInBatch, out BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;
            // setFeederFactory must be called before this method. A null factory throws a
            // NullReferenceException here.
            feeder = feederFactory.createFeeder(lodScript);
            feederType = this.feederType;
            updaters = new List<INFeederUpdater<D>>();
            // Updaters are created in the order their factories were added, and every one wraps
            // the same new feeder.
            for (int i = 0; i < updaterFactories.Count; i++)
            {
                updaters.Add(updaterFactories[i].createUpdater(feeder));
            }
        }
    }
}
