/*
 * Builds a new environment-map feeder on every call. It loads the cube texture named by the LOD
 * script's "environmental-map" entry through the engine's content manager and pairs it with the
 * sampler shared by this locator. The mirror and chaos factors come from the same script, and the
 * result is updateable, not batched, and has no updaters.
 */
using System.Collections.Generic;

using SyveVel.Script;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;

using Insulin.Scene.Object;
using Microsoft.Xna.Framework.Graphics;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INEnvMapFeederLocator<D> : INFeederLocator<D>
    {
        private BCSampler envMapSampler;

        public INEnvMapFeederLocator(BCSampler envMapSampler)
        {
            this.envMapSampler = envMapSampler;
        }
        public string getFeederName()
        {
            return "EnvMap";
        }

        public void locateFeederData(string entityId, BCPropertyScript lodScript,
            out bool changesInBatch, out BCEffectFeeder feeder, out string feederType,
            out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;

            // A new feeder on each call lets each entity and LOD script carry its own texture and
            // factor values while sharing one sampler.
            BCEnvMapFeeder envMapFeeder = new BCEnvMapFeeder(
                INEngine.instance.content.Load<TextureCube>(lodScript.getString("environmental-map")),
                this.envMapSampler);

            // Both factors are read per call, so two LOD scripts with different values give
            // differently configured feeders.
            envMapFeeder.mirrorFactor = lodScript.getFloat("environmental-map-mirror-factor");
            envMapFeeder.chaosFactor = lodScript.getFloat("environmental-map-chaos-factor");

            feeder = envMapFeeder;
            feederType = INFeederUpdaterTypes.UPDATEABLE;
            updaters = new List<INFeederUpdater<D>>(); ;
        }
    }
}
