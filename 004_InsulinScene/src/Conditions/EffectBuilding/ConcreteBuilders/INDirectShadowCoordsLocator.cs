/*
 * Returns the coordinate generator of the direct light drawer it was built with as the effect
 * feeder. It typed "updateable", reports no batch changes and has no updaters. Its name matches
 * INDirectShadowCoordsBuilder, which creates it.
 */
using Insulin.Scene.Conditions;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Effects;
using SyveVel.Script;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
    public class INDirectShadowCoordsLocator<D> : INFeederLocator<D> {

        /// <summary>
        /// Shared with the condition that owns it; this class only reads it.
        /// </summary>
        private BCLightDrawer_Direct lightDrawer;

        public INDirectShadowCoordsLocator(BCLightDrawer_Direct lightDrawer) {
            this.lightDrawer = lightDrawer;
        }

        public string getFeederName() {
            return INDirectShadowCoordsBuilder<D>.NAME;
        }

        public void locateFeederData(string entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters) {
            changesInBatch = false;

            // The generator is fetched at each call rather than stored at construction, so it
            // reflects whatever the drawer returns at that moment.
            feeder = lightDrawer.getCoordsGenerator();
            feederType = "updateable";
            
            updaters = new List<INFeederUpdater<D>>();
        }
    }
}
