/*
 * Supplies feeder data for the multi-light setter effect, tied to INMultipleLightsSetterBuilder
 * through the shared NAME. Each call builds a new BCMultiLightParameterSetter labelled "0" to n-1.
 * It reports no batch changes and the type "updateable", and it returns no updaters.
 */
using SyveVel.Effects;
using SyveVel.Script;
using System.Collections.Generic;
using Insulin.Scene.Conditions.EffectBuilding;
using SyveVel.Environment.Light.Shadows.Coords.Projection;

namespace Insulin.Scene.Conditions.ConcreteConditions.PointLight.Builders {
    public class INMultipleLightSetterLocator<D> : INFeederLocator<D> {

        /// <summary>
        /// Label count, taken from the builder so both build matching label arrays.
        /// </summary>
        private int simultaneousLightsPixel;

        public INMultipleLightSetterLocator(int simultaneousLightsPixel) {
            this.simultaneousLightsPixel = simultaneousLightsPixel;
        }

        public string getFeederName() {
            return INMultipleLightsSetterBuilder<D>.NAME;
        }

        public void locateFeederData(string entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters) {
            changesInBatch = false;

            // A count of 3 gives "0", "1", "2". A count of 0 gives an empty array, and a negative
            // count throws when the array is allocated.
            string[] lightPixels = new string[simultaneousLightsPixel];

            for (int i=0; i<simultaneousLightsPixel; i++)  {
                lightPixels[i] = i.ToString();
            }

            feeder = new BCMultiLightParameterSetter(lightPixels, false, false);
            feederType = "updateable";

            updaters = new List<INFeederUpdater<D>>();
        }
    }
}
