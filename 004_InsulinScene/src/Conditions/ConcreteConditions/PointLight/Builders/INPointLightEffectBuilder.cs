/*
 * Builds the point-light effects of a display condition. For group 300 it makes a fixed number of
 * lights from the condition and wires each one to a named feeder locator. It then adds one effect
 * per light, with the light's function picked by the main light type. For every group it also
 * calls an aux-light builder unless the script sets the aux type to "NONE".
 */
using SyveVel.Environment.Light;
using SyveVel.Script;
using Insulin.Scene.Conditions.ConcreteConditions.FeederFactories;
using Insulin.Scene.Conditions.EffectBuilding;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Insulin.Scene.Conditions.ConcreteConditions.PointLight.Builders
{
    public class INPointLightEffectBuilder<D> : INEffectBuilder<D>
    {
        public const String POINT_LIGHT = "pointLight";

        INPointLightCondition<D> pointLightCondition;
        Insulin.Scene.Conditions.ConcreteConditions.AuxLight.INAuxLightBuilder<D> auxLightEffectBuilder;

        int simultaneousLights;

        public INPointLightEffectBuilder(BCPropertyScript conditionScript, INPointLightCondition<D> condition)
        {
            this.pointLightCondition = condition;
            auxLightEffectBuilder = new AuxLight.INAuxLightBuilder<D>(conditionScript);

            // Read once here from the condition script, so every call to addConcreteEffects
            // creates the same count of lights; a count of zero yields no point-light effects.
            simultaneousLights = conditionScript.getInt("simultaneous-main-lights-pixel");
        }

        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            if (group == 300)
            {

                BCBasicLight[] lights = new BCBasicLight[simultaneousLights];
                INGeneralFeederLocator<D>[] lightLocators = new INGeneralFeederLocator<D>[simultaneousLights];

                for (int i = 0; i < simultaneousLights; i++)
                {
                    lights[i] = pointLightCondition.createGenericLight();
                    // The prefix and the locator name below share i, so with three lights they
                    // pair as "0" with "pointLight_0" through "2" with "pointLight_2".
                    lights[i].setPrefix(i.ToString());
                    lights[i].useShadows = script.getBoolean("main-light-use-shadows");

                    lightLocators[i] = new INGeneralFeederLocator<D>("pointLight_" + i);
                }

                String mainLightType = script.getString("main-light-effect-type");
                String lightPointFunctionName;

                // The comparison is exact and case-sensitive; any value other than "pixel" selects
                // the vertex function.
                if (mainLightType.Equals("pixel"))
                {
                    lightPointFunctionName = script.getString("lights-pixel-point-function");
                }
                else
                {
                    lightPointFunctionName = script.getString("lights-vertex-point-function");
                }

                for (int i = 0; i < simultaneousLights; i++)
                {

                    lightLocators[i].setFeederFactory(new INFixedFeederFactory(lights[i]));
                    concreteEffects.Add(new INConcreteEffect<D>(lights[i].getFunction(lightPointFunctionName), lightLocators[i]));
                }
            }

            // This check sits outside the group test, so the aux builder is called for every group
            // passed in, not only 300.
            if(!script.getString("aux-light-effect-type").Equals("NONE"))
            {
                auxLightEffectBuilder.addConcreteEffects(script, group, concreteEffects, condition);
            }
        }
    }
}
