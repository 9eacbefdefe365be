/*
 * Feeder factory that returns the one feeder given at construction on every call and ignores the
 * script, so all callers share that instance.
 */
using SyveVel.Effects;
using SyveVel.Script;

namespace Insulin.Scene.Conditions.ConcreteConditions.FeederFactories
{
    public class INFixedFeederFactory : INFeederFactory
    {
        private BCEffectFeeder feeder;

        public INFixedFeederFactory(BCEffectFeeder feeder)
        {
            this.feeder = feeder;
        }

        public BCEffectFeeder createFeeder(BCPropertyScript script)
        {
            return feeder;
        }
    }
}
