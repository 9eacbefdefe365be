/*
 * Builds a channel blend texture effect for group 600. It makes four samplers from sampler names
 * in the script, gets the "Shader.Texture.ChannelBlend" function from a temporary texture feeder,
 * and stores the same sampler objects in a locator. For each entity the locator builds a new
 * texture feeder that binds those shared samplers under the same four parameter names. That feeder
 * comes with no updaters.
 */
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using System.Collections.Generic;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INChannelBlendFeederLocator<D> : INFeederLocator<D>
    {
        private BCSampler gBlendMap;

        private BCSampler gTex0;

        private BCSampler gTex1;

        private BCSampler gTex2;

        public INChannelBlendFeederLocator(BCSampler gBlendMap, BCSampler gTex0, BCSampler gTex1, BCSampler gTex2) {
            this.gBlendMap = gBlendMap;
            this.gTex0 = gTex0;
            this.gTex1 = gTex1;
            this.gTex2 = gTex2;
        }

        public string getFeederName() {
            return INChannelBlendBuilder<D>.CHANNEL_BLEND;
        }

        public void locateFeederData(
            string entityId, 
            BCPropertyScript lodScript, 
            out bool changesInBatch,
            out BCEffectFeeder feeder,
            out string feederType,
            out List<INFeederUpdater<D>> updaters
        )
        {
            // Marked "updateable", but it returns an empty updater list, so nothing updates this
            // feeder per part.
            changesInBatch = false;
            var tFeeder = new BCTextureFeeder();
            tFeeder.addSampler("gBlendMap", this.gBlendMap);
            tFeeder.addSampler("gTex0", this.gTex0);
            tFeeder.addSampler("gTex1", this.gTex1);
            tFeeder.addSampler("gTex2", this.gTex2);
            feeder = tFeeder;

            feederType = "updateable";
            updaters = new List<INFeederUpdater<D>>();
        }
    }

    public class INChannelBlendBuilder<D> : INEffectBuilder<D>
    {
        public const string CHANNEL_BLEND = "ChnBlnd";
        
        public void addConcreteEffects(
            BCPropertyScript script, 
            int group, 
            List<INConcreteEffect<D>> concreteEffects,
            INDisplayCondition<D> condition
        )
        {
            // Only group 600 adds an effect.
            if (group == 600) {
                INConcreteEffect<D> concreteEffect = new INConcreteEffect<D>();
                
                BCSampler gBlendMap = 
                    new BCSampler(script.getString("texture-blend-map-sampler"));
                BCSampler gTex0 = new BCSampler(script.getString("texture-0-sampler"));
                BCSampler gTex1 = new BCSampler(script.getString("texture-1-sampler"));
                BCSampler gTex2 = new BCSampler(script.getString("texture-2-sampler"));

                BCTextureFeeder feeder = new BCTextureFeeder();
                feeder.addSampler("gBlendMap", gBlendMap);
                feeder.addSampler("gTex0", gTex0);
                feeder.addSampler("gTex1", gTex1);
                feeder.addSampler("gTex2", gTex2);

                // This feeder only resolves the function; each entity's feeder comes from the
                // locator and shares these sampler instances.
                concreteEffect.function = feeder.getFunction("Shader.Texture.ChannelBlend");
                concreteEffect.feederLocator =
                    new INChannelBlendFeederLocator<D>(gBlendMap, gTex0, gTex1, gTex2);
                concreteEffects.Add(concreteEffect);
            }
        }
    }
}
