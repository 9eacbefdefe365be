/*
 * Reads the number of simultaneous pixel lights from the condition script once, in the
 * constructor. For group 221 only, it builds a BCMultiLightParameterSetter labelled with the
 * indices "0" to n-1. It picks that setter's function named by
 * "shadow-param-multi-light-setter-function" and adds it as an effect. The effect's locator is
 * given the same count, so the setter it later creates has identical labels.
 */
using SyveVel.Effects;
using SyveVel.Script;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using Insulin.Scene.Conditions.EffectBuilding;

using Insulin.Scene.Conditions.ConcreteConditions.PointLight.Builders;
namespace Insulin.Scene.Conditions.ConcreteConditions.PointLight.Builders {
    public class INMultipleLightsSetterBuilder<D> : INEffectBuilder<D> {

        public const string NAME = "MultiLightSetter";

        private int simultaneousLightsPixel;

        public INMultipleLightsSetterBuilder(BCPropertyScript conditionScript){
            this.simultaneousLightsPixel = conditionScript.getInt("simultaneous-main-lights-pixel");
        }

        public void addConcreteEffects(BCPropertyScript script, int group, System.Collections.Generic.List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition){
            // Any other group value leaves concreteEffects unchanged; the condition argument is
            // never read.
            if (group == 221)  {

                string[] lightPixels = new string[simultaneousLightsPixel];
                for (int i=0; i<simultaneousLightsPixel; i++)  {
                    lightPixels[i] = i.ToString();
                }

                BCMultiLightParameterSetter multiLightSetter = new BCMultiLightParameterSetter(lightPixels, false, false);
                // The setter built here only supplies the function; the locator creates its own
                // separate setter when feeder data is requested.
                INConcreteEffect<D> setter = new INConcreteEffect<D>(multiLightSetter.getFunction(script.getString("shadow-param-multi-light-setter-function")), new INMultipleLightSetterLocator<D>(simultaneousLightsPixel));

                concreteEffects.Add(setter);
            }
        }
    }
}
