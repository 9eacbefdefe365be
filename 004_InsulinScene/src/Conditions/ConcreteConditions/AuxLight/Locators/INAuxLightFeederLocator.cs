/*
 * Supplies the data for the feeder named "aux.light". Each call builds a light feeder through the
 * injected light factory from the level-of-detail script, reports it as "updateable" with no
 * changes inside a batch, and creates one updater per registered updater factory, each bound to
 * that same feeder. setLightFactory must be called before locateFeederData. Updater factories
 * count only if they were added before the call, since the list is read at that moment.
 */
using System;
using System.Collections.Generic;

using SyveVel.Script;
using SyveVel.Effects;

using Insulin.Scene.Conditions.EffectBuilding;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight.Locators
{
    public class INAuxLightFeederLocator<D> : INFeederLocator<D>
    {
        public const String AUX_LIGHT = "aux.light";
        private List<INFeederUpdaterFactory<D>> updaterFactories = new List<INFeederUpdaterFactory<D>>();
        private INLightFactory lightFactory;

        public void setLightFactory(INLightFactory lightFactory)
        {
            this.lightFactory = lightFactory;
        }

        public void addUpdaterFactory(INFeederUpdaterFactory<D> factory)
        {
            updaterFactories.Add(factory);
        }

        public String getFeederName()
        {
            return AUX_LIGHT;
        }

        public void locateFeederData(String entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder, out String feederType, out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;

            feeder = lightFactory.createLightFeeder(lodScript);

            feederType = "updateable";

            updaters = new List<INFeederUpdater<D>>();
            for (int i = 0; i < updaterFactories.Count; i++)
            {
                updaters.Add(updaterFactories[i].createUpdater(feeder));
            }
        }
    }
}
