/*
 * Builds the same positional, shadowless auxiliary light as INFixedLightFactory from the condition
 * script, except that isVariable is set to true; the level-of-detail part script passed in is not
 * read.
 */
using SyveVel.Environment.Light;
using SyveVel.Script;
using SyveVel.Effects;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight.Locators
{
    public class INInstancedLighFactory : INLightFactory
    {
        private BCPropertyScript conditionScript;

        public INInstancedLighFactory(BCPropertyScript conditionScript)
        {
            this.conditionScript = conditionScript;
        }

        public BCEffectFeeder createLightFeeder(BCPropertyScript lodPartScript)
        {
            BCBasicLight light = new BCBasicLight();
            light.specEnable = conditionScript.getBoolean("aux-light-spec-enable");
            if (light.specEnable)
            {
                light.spec = conditionScript.getColor("aux-light-spec-color");
            }
            light.type = BCBasicLight.POSITIONAL_LIGHT;
            light.useShadows = false;

            // This flag is the only difference from the fixed factory's light; the diffuse and
            // spot variability flags stay false.
            light.isVariable = true;
            light.isVariableDiff = false;
            light.isVariableSpot = false;

            light.setPrefix("a");

            return light;
        }
    }
}
