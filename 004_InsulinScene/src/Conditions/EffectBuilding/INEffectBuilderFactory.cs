/*
 * Turns an effect builder name from script into a builder. Fixed names get a new builder on each
 * call, and any name starting with "qual" gets an empty builder. Any other name goes to the
 * display condition, and if the condition also returns null, an exception naming the builder is
 * thrown.
 */
using Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders;
using SyveVel.Script;
using System;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight.Builders;

namespace Insulin.Scene.Conditions.EffectBuilding
{
    public class INEffectBuilderFactory<D>
    {
        public static INEffectBuilder<D> getBuilder(
            string name, BCPropertyScript script, INDisplayCondition<D> condition) {

            // Checked first, so every name starting with "qual" gets the empty builder before the
            // condition is asked.
            if (name.StartsWith("qual")) {
                return new INEmptyBuilder<D>();
            }else if (name.Equals("color")) {
                return new INColorBuilder<D>();
            }else if(name.Equals("instanced-color")) {
                return new INInstancedColorBuilder<D>();
            }else if(name.Equals("instanced-texture")) {
                return new INInstancedTextureBuilder<D>();
            }else if(name.Equals("instanced-skinning")) {
                return new INInstancedSkinningBuilder<D>();
            }else if(name.Equals("instanced-transform")) {
                return new INInstancedTransformBuilder<D>();
            }else if (name.Equals("normal-map")) {
                return new INNormalMapBuilder<D>();
            }else if (name.Equals("normal-map-blend")) {
                return new INNormalMapBlendBuilder<D>();
            }else if (name.Equals("normal-map-scroll")) {
                return new INNormalMapScrollBuilder<D>();
            }else if (name.Equals("texture")) {
                // Only the texture and fog builders receive the script.
                return new INTextureBuilder<D>(script);
            }else if (name.Equals("env-map")) {
                return new INEnvMapBuilder<D>();
            }else if (name.Equals("channel-blend")) {
                return new INChannelBlendBuilder<D>();
            }else if (name.Equals("texture-scroll")) {
                return new INTextureScrollEffectBuilder<D>();
            }else if (name.Equals("displacement-water")) {
                return new INDisplacementMapBuilder<D>();
            }else if (name.Equals("fog")) {
                return new INFogBuilder<D>(script);
            }else {
                // Names such as "shadow-map" reach the condition here; a condition may return the
                // same instance on every call.
                INEffectBuilder<D> builder = condition.getConditionedEffectBuilder(name, script);
                if (builder != null){
                    return builder;
                }
                throw new Exception("Unknown effect type: " + name);
            }
        }
    }
}
