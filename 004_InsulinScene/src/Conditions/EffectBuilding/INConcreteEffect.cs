/*
 * Pairs a composer function with the feeder locator for its parameters. The display condition
 * compiles the functions into one dynamic effect and registers the locators.
 */
using SyveVel.Effects.Composer;

namespace Insulin.Scene.Conditions.EffectBuilding
{
    public class INConcreteEffect<D>
    {
        public BCFunction function;
        public INFeederLocator<D> feederLocator;

        public INConcreteEffect()
        {
        }

        public INConcreteEffect(BCFunction function, INFeederLocator<D> feederLocator)
        {
            this.function = function;
            this.feederLocator = feederLocator;
        }
    }
}
