/*
 * Combines steering forces by plain vector addition. There are just two shared instances, one for
 * main forces and one for auxiliary forces.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.AI.SteeringBehaviors.CombinationStrategies
{
    public class BCWeighted : BCCombinationStrategy
    {
        private BCWeighted( bool strategyForAuxiliary )
            : base( strategyForAuxiliary )
        {

        }
        
        protected override bool accumulateForce(ref Vector3 currentTotalForce, 
            Vector3 force, BCSteeringManager manager)
        {
            currentTotalForce = currentTotalForce + force;

            // It always continues, so every matching force is summed.
            return true;
        }

        public override BCCombinationStrategy clone(bool strategyForAuxiliary)
        {
            // Returns a shared instance rather than a new object, since instances hold no state
            // beyond the flag.
            return strategyForAuxiliary ? forAuxiliaryForce : defaultInstance;
        }

        public static BCWeighted defaultInstance = new BCWeighted(false);
        public static BCWeighted forAuxiliaryForce = new BCWeighted(true);
    }
}
