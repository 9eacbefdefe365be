/*
 * Light factory that ignores the level-of-detail part script and builds its light from the
 * condition script given at construction. The light is positional, has no shadows, has every
 * isVariable flag false, and is tagged with prefix "a".
 */
using SyveVel.Environment.Light;
using SyveVel.Script;
using SyveVel.Effects;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight.Locators
{
    public class INFixedLightFactory : INLightFactory
    {
        private BCPropertyScript conditionScript;

        public INFixedLightFactory(BCPropertyScript conditionScript)
        {
            this.conditionScript = conditionScript;
        }

        public BCEffectFeeder createLightFeeder(BCPropertyScript lodPartScript)
        {
            BCBasicLight light = new BCBasicLight();
            light.specEnable = conditionScript.getBoolean("aux-light-spec-enable");
            // The specular colour is read only when the specular flag is set; otherwise spec keeps
            // the value a new BCBasicLight starts with.
            if (light.specEnable)
            {
                light.spec = conditionScript.getColor("aux-light-spec-color");
            }
            light.type = BCBasicLight.POSITIONAL_LIGHT;
            light.useShadows = false;

            light.isVariable = false;
            light.isVariableDiff = false;
            light.isVariableSpot = false;

            light.setPrefix("a");

            return light;
        }
    }
}
