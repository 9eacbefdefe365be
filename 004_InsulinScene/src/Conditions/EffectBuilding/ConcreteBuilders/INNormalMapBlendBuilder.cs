/*
 * Builds the normal-map blend effect for one effect group. For group 105 it reads four sampler
 * names from the property script. It then creates a BCNormMapBlend with those samplers but no
 * textures, only to obtain its "Actuator.NormalMapBlend" shader function. That function is paired
 * with an INNormalMapBlendFeederLocator holding the very same sampler objects. The locator later
 * builds the per-entity feeder with real textures, so the function and the feeder share samplers.
 * Every other group leaves the effect list unchanged.
 */
using System;
using System.Collections.Generic;

using SyveVel;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;

using Insulin;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Environment.Light.NormalMap;

using Microsoft.Xna.Framework.Content;
using Insulin.Scene.Conditions.ConcreteConditions;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INNormalMapBlendBuilder<D> : INEffectBuilder<D>
    {
        /// <summary>
        /// Holds the same text that INNormalMapBlendFeederLocator.getFeederName returns.
        /// </summary>
        public const String NORMAL_MAP_BLEND = "NormalMapBlend";

        public void addConcreteEffects(BCPropertyScript script, int group,
            List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            if (group == 105)
            {
                INConcreteEffect<D> effect = new INConcreteEffect<D>();

                BCSampler rSampler =
                    new BCSampler(script.getString("normal-map-r-sampler"));
                BCSampler gSampler =
                    new BCSampler(script.getString("normal-map-g-sampler"));
                BCSampler bSampler =
                    new BCSampler(script.getString("normal-map-b-sampler"));
                BCSampler mainSampler =
                    new BCSampler(script.getString("normal-blend-map-sampler"));

                BCNormMapBlend normMap = new BCNormMapBlend(null, rSampler, Vector2.One,
                                                            null, gSampler, Vector2.One,
                                                            null, bSampler, Vector2.One,
                                                            null, mainSampler, Vector2.One);

                effect.function = normMap.getFunction("Actuator.NormalMapBlend");
                effect.feederLocator = new INNormalMapBlendFeederLocator<D>(
                    rSampler, gSampler, bSampler, mainSampler);

                concreteEffects.Add(effect);
            } 
        }
    }
}
