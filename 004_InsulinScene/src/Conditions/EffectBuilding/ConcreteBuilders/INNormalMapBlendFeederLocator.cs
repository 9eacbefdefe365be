/*
 * Supplies the per-entity data for the normal-map blend effect. It keeps the four samplers the
 * builder created. In locateFeederData it loads the three channel normal maps and the blend map
 * through the engine's content manager, using texture names from the LOD script. Each texture is
 * paired with its sampler and a scale vector from the same script, and the inverse normal
 * attenuation is set. The result is flagged as not changing within a batch, is tagged
 * "updateable", and comes with an empty updater list.
 */
using System;
using System.Collections.Generic;
using Insulin;
using SyveVel.Script;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Effects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Light.NormalMap;
using Microsoft.Xna.Framework.Content;


namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INNormalMapBlendFeederLocator<D> : INFeederLocator<D>
    {
        private BCSampler rSampler;
        private BCSampler gSampler;
        private BCSampler bSampler;
        private BCSampler mainSampler;

        public INNormalMapBlendFeederLocator(BCSampler rSampler, BCSampler gSampler,
            BCSampler bSampler, BCSampler mainSampler)
        {
            this.rSampler = rSampler;
            this.gSampler = gSampler;
            this.bSampler = bSampler;
            this.mainSampler = mainSampler;
        }

        public String getFeederName()
        {
            return "NormalMapBlend";
        }

        public void locateFeederData(String entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder,
            out String feederType, out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;
            // Argument order is texture, sampler, scale for the r, g and b maps and then the blend
            // map, the same sampler order the constructor takes.
            feeder = new BCNormMapBlend(
                INEngine.instance.content.Load<Texture2D>(lodScript.getString("normal-map-r")),
                rSampler,
                lodScript.getVector2("normal-map-r-scale"),

                INEngine.instance.content.Load<Texture2D>(lodScript.getString("normal-map-g")),
                gSampler,
                lodScript.getVector2("normal-map-g-scale"),

                INEngine.instance.content.Load<Texture2D>(lodScript.getString("normal-map-b")),
                bSampler,
                lodScript.getVector2("normal-map-b-scale"),

                INEngine.instance.content.Load<Texture2D>(lodScript.getString("normal-blend-map")),
                mainSampler,
                lodScript.getVector2("normal-blend-map-scale"));

            ((BCNormMapBlend)feeder).inverseNormalAttenuation =
                lodScript.getFloat("normal-map-inverse-attenuation");

            feederType = "updateable";
            updaters = new List<INFeederUpdater<D>>();
        }
    }
}
