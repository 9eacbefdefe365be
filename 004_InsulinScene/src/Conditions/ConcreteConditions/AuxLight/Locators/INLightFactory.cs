/*
 * Creates an effect feeder for aux lights from the script it is given.
 */
using SyveVel.Effects;
using SyveVel.Script;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight.Locators {
    public interface INLightFactory {
        BCEffectFeeder createLightFeeder(BCPropertyScript lodPartScript);
    }
}
