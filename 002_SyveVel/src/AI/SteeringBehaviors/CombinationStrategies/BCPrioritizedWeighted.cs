/*
 * Combines steering forces in order, adding each to the running total until the manager's strength
 * limit is used up.
 */
#region using directives

using Microsoft.Xna.Framework;
using SyveVel.Common;

#endregion

namespace SyveVel.AI.SteeringBehaviors.CombinationStrategies
{
	public class BCPrioritizedWeighted : BCCombinationStrategy
	{
		#region Singleton constructor

        public static BCPrioritizedWeighted defaultInstance = new BCPrioritizedWeighted(false);
        private static BCPrioritizedWeighted forAuxiliaryForce = new BCPrioritizedWeighted(true);

        private BCPrioritizedWeighted(bool strategyForAuxiliary)
			:base(strategyForAuxiliary)
		{ }

        public override BCCombinationStrategy clone(bool strategyForAuxiliary)
        {
            // Only two instances exist, and clone returns the shared one for the requested kind of
            // force.
            return (strategyForAuxiliary) ? forAuxiliaryForce : defaultInstance;
        }
		#endregion

        protected override bool accumulateForce(ref Vector3 currentTotalForce,
            Vector3 force, BCSteeringManager manager)
        {
            float magnitude = currentTotalForce.Length();
            float remainingMagnitude = (strategyForAuxiliary) ?
                manager.maxAuxiliarySteeringStrength - magnitude :
                manager.maxDesiredSteeringStrength - magnitude;

            // Returns false once less than EPSILON of the limit remains. A force longer than what
            // remains is cut to that length. Example: with a limit of 10, a total of length 7 and
            // a force of length 5, 3 remains, so the force is scaled to length 3.
            if (remainingMagnitude <= BCMathUtil.EPSILON)
            {
                return false;
            }

            float forceMagnitude = force.Length();
            if (forceMagnitude < remainingMagnitude)
            {
                currentTotalForce += force;
            }
            else
            {
                force /= forceMagnitude;
                currentTotalForce += force * remainingMagnitude;
            }

            return true;
        }
    }
}
