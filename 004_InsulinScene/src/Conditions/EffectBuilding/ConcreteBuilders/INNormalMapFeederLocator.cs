/*
 * Builds a normal-map feeder for each entity from its LOD script. It loads the texture named by
 * "normal-map" through the engine's content loader and applies the "normal-map-scale" vector and
 * the "normal-map-inverse-attenuation" float. It reuses the sampler that the builder passed in.
 * The entity id is ignored, and no updaters are returned, so after this call nothing from this
 * locator refreshes the feeder for each part.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Light.NormalMap;
using SyveVel.Environment.Texture.Feeder;
using Microsoft.Xna.Framework.Content;
using SyveVel.Script;
using SyveVel.Effects;
using Insulin.Scene.Conditions;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INNormalMapFeederLocator<D> : INFeederLocator<D>
    {
        /// <summary>
        /// The normal map sampler.
        /// </summary>
        private BCSampler normalMapSampler;

        /// <summary>
        /// Initialization constructor.
        /// </summary>
        public INNormalMapFeederLocator(BCSampler normalMapSampler)
        {
            this.normalMapSampler = normalMapSampler;
        }

        /// <summary>
        /// Retrieves the feeder name.
        /// </summary>
        public string getFeederName()
        {
            return INNormalMapBuilder<D>.NORMAL_MAP;
        }

        /// <summary>
        /// Retrieves an instance of the feeder.
        /// </summary>
        public void locateFeederData(string entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder,
            out string feederType, out List<INFeederUpdater<D>> updaters)
        {
            // Each call loads the texture by asset name again. If the LOD script lacks any of the
            // three keys read here, the outcome depends on the script's getters.
            BCNormMap normMap = new BCNormMap(INEngine.instance.content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(lodScript.getString("normal-map")),
                lodScript.getVector2("normal-map-scale"), normalMapSampler);
            normMap.inverseNormalAtten = lodScript.getFloat("normal-map-inverse-attenuation");

            // changesInBatch is false and the feeder type is "updateable", which is the same tag
            // INEffect.flush passes to feedEffect and feedEffectInBatch.
            changesInBatch = false;
            feeder = normMap;
            feederType = "updateable";
            updaters = new List<INFeederUpdater<D>>();
        }
    }
}
