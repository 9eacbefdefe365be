/*
 * Adds the scene's main light effect to group 300 and passes aux-light effects to an
 * INAuxLightBuilder unless the script turns them off. For group 300 it sets shadow use on the
 * condition's main light and picks the pixel or vertex direct-light function named in the script.
 * It wraps that function with a locator whose factory always supplies that same light object.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

using SyveVel.Environment.Light;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Effects;
using SyveVel.Script;
using SyveVel.Environment.Texture;

using Insulin.Scene.Conditions.EffectBuilding;
using Insulin.Scene.Conditions.ConcreteConditions.AuxLight;
using Insulin.Scene.Conditions.ConcreteConditions.FeederFactories;

namespace Insulin.Scene.Conditions.ConcreteConditions.DirectLight.Builders
{
    //Builder for direct light
    public class INDirectLightEffectBuilder<D> : INEffectBuilder<D>
    {
        public const string DIRECT_LIGHT = "directLight";
        //Used to get light to draw
        private INDirectLightCondition<D> condition;

        //Light builder
        private INAuxLightBuilder<D> auxLightEffectBuilder;

        //-----------------------------------------------------------
        public INDirectLightEffectBuilder(BCPropertyScript conditionScript,
            INDirectLightCondition<D> condition)
        {
            this.condition = condition;

            this.auxLightEffectBuilder = new INAuxLightBuilder<D>(
                conditionScript);
        }

        //-----------------------------------------------------------
        public void addConcreteEffects(BCPropertyScript script, int group,
                                       List<INConcreteEffect<D>> concreteEffects,
                                       INDisplayCondition<D> condition)
        {
            // Only group 300 gets the main light effect; every other group can still reach the
            // aux-light branch below.
            if (300 == group)
            {
                BCBasicLight light = this.condition.getMainLight();
                // This writes into the light object held by the condition, so the shadow setting
                // stays on that light for all later users.
                light.useShadows = script.getBoolean("main-light-use-shadows");

                INGeneralFeederLocator<D> locator = new INGeneralFeederLocator<D>(
                    DIRECT_LIGHT);

                String lightType = script.getString("main-light-effect-type");
                String functionParam;

                // Any value other than exactly "pixel" selects the vertex function, including
                // unknown spellings such as "Pixel".
                if (lightType.Equals("pixel"))
                {
                    functionParam = script.getString("lights-pixel-direct-function");
                }
                else
                {
                    functionParam = script.getString("lights-vertex-direct-function");
                }

                locator.setFeederFactory(new INFixedFeederFactory(light));

                // The light's function and the fixed-factory locator go into one effect, so the
                // same light both defines the shader function and feeds it.
                concreteEffects.Add(new INConcreteEffect<D>(
                    light.getFunction(functionParam), locator));
            }

            // This check runs for every group, not only 300. Only the exact string "NONE" skips
            // the aux builder.
            if (!script.getString("aux-light-effect-type").Equals("NONE"))
            {
                // The condition parameter is passed on here, while the main light above comes from
                // the condition given to the constructor.
                this.auxLightEffectBuilder.addConcreteEffects(script, group,
                    concreteEffects, condition);
            }
        }
    }
}
