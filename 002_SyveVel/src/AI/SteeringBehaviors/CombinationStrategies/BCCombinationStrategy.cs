/*
 * Merges the forces of all behaviors in a steering manager into one vector. Each strategy instance
 * handles either auxiliary or main forces, and subclasses decide how each force is added.
 */
using Microsoft.Xna.Framework;
using SyveVel.Util;

namespace SyveVel.AI.SteeringBehaviors.CombinationStrategies
{
    public abstract class BCCombinationStrategy
    {
        public BCCombinationStrategy(bool strategyForAuxiliary)
        {
            this.strategyForAuxiliary = strategyForAuxiliary;
        }

        public virtual Vector3 combine(BCSteeringManager steeringManager)
        {
            Vector3 currentForce = Vector3.Zero;
            BCPooledListIterator<BCSteeringBehavior> iterator = steeringManager.behaviorsIterator;
            // The iterator belongs to the manager, so it must be rewound before each pass.
            iterator.rewind();

            while (!iterator.hasEnded())
            {
                BCSteeringBehavior behavior = iterator.getValue();
                bool activeIsForceAuxiliar;
                Vector3 activeSteeringForce;

                behavior.getSteeringForce(out activeSteeringForce, out activeIsForceAuxiliar);
                // Forces of the other kind are skipped, so one manager needs one strategy for each
                // kind.
                if (activeIsForceAuxiliar == strategyForAuxiliary)
                {
                    // A false return ends the pass early and leaves the remaining behaviors
                    // unqueried.
                    if (!accumulateForce(ref currentForce, activeSteeringForce, steeringManager))
                    {
                        break;
                    }
                }
                iterator.next();
            }

            return currentForce;
        }

        protected bool strategyForAuxiliary;
        /// <summary>
        /// Returns whether combining should continue with the next behavior.
        /// </summary>
        protected abstract bool accumulateForce(ref Vector3 currentTotalForce, Vector3 currentSteeringForce, BCSteeringManager manager);
        public abstract BCCombinationStrategy clone( bool strategyForAuxiliary );
    }
}
