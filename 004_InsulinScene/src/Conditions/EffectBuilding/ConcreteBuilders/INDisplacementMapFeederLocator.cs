/*
 * Rebuilds the wave displacement feeder from the script passed in, using the same keys as
 * INDisplacementMapBuilder. It returns the feeder typed "updateable" with no batch changes,
 * together with a single scroll updater bound to it. Unlike the other locators here, it produces
 * an updater. The builder's feeder and this one are separate objects, so only this one is advanced
 * by the updater.
 */
using SyveVel.Dynamic.Waves;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using System;
using System.Collections.Generic;
namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
    public class INDisplacementMapFeederLocator<D> : INFeederLocator<D> {

        public string getFeederName() {
            return INDisplacementMapBuilder<D>.NAME;
        }

        /// <summary>
        /// entityId is ignored; every value comes from the script argument, which may differ from
        /// the one the builder used.
        /// </summary>
        public void locateFeederData(String entityId, BCPropertyScript script, out bool changesInBatch, out BCEffectFeeder feeder, out String feederType, out List<INFeederUpdater<D>> updaters) {
            changesInBatch = false;

            var displacementMap0 = INEngine.instance.content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(script.getString("wave-0-displacement-map"));
            var displacementMap1 = INEngine.instance.content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(script.getString("wave-1-displacement-map"));

            BCDisplacementWavesFeeder waveFeeder = new BCDisplacementWavesFeeder(
                displacementMap0, 
                displacementMap1, 
                new BCSampler(script.getString("wave-0-displacement-sampler")), 
                new BCSampler(script.getString("wave-1-displacement-sampler")), 
                script.getVector2("height-scales"), 
                script.getFloat("texture-scale"), 
                script.getFloat("map-size"), 
                script.getVector2("displacement-direction-0"), 
                script.getVector2("displacement-direction-1")
            );
            // Must be set here as well, since the builder's assignment applied only to its own
            // feeder.
            waveFeeder.normalDecimator = script.getFloat("waves-normal-decimator");

            feeder = waveFeeder;
            feederType = "updateable";

            updaters = new List<INFeederUpdater<D>>();
            // The updater receives the same instance returned as feeder, so its scrolling changes
            // that feeder directly.
            updaters.Add(new INDisplacementMapScroolFeederUpdater<D>(waveFeeder));
        }
    }
}
