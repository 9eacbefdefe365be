/*
 * Adds one environment-map effect when asked for the ENV_MAP group, and adds nothing for any other
 * group, ENV_MAP_SINGLE included. The effect pairs a shader function with a locator that later
 * builds the feeder for each entity. One sampler, read from the script's
 * "environmental-map-sampler" entry, is passed to both the function lookup and the locator.
 */
using System.Collections.Generic;
using SyveVel.Effects;
using SyveVel.Script;
using SyveVel.Environment.Texture.Feeder;
using Microsoft.Xna.Framework.Graphics;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INEnvMapBuilder<D> : INEffectBuilder<D>
    {
        /// <summary>
        /// The environmental map name.
        /// </summary>
        public const string ENV_MAP = "EnvMap";


        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
                if (group == INEffectGroups.ENV_MAP)
                {
                    INConcreteEffect<D> concreteEffect = new INConcreteEffect<D>();
                    BCSampler sampler = new BCSampler(script.getString("environmental-map-sampler"));

                    // The feeder is created with a null map and is used here only to look up the
                    // shader function by name.
                    BCEnvMapFeeder feeder = new BCEnvMapFeeder(null, sampler);
                    concreteEffect.function = feeder.getFunction("Shader.Texture.EnvMap.Basic");
                    concreteEffect.feederLocator = new INEnvMapFeederLocator<D>(sampler);
                    concreteEffects.Add(concreteEffect);
                }

        }

    }
}
