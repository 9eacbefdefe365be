/*
 * Steers the agent straight away from the point fleePos on the ground plane, with a force of
 * length behaviorMaxForce; the 2D X and Y map onto world X and Z, with no vertical part.
 */
using System;
using SyveVel.AI.SkirmishSpace;
using Microsoft.Xna.Framework;

namespace SyveVel.AI.SteeringBehaviors
{
    public class BCBehaviorFlee2D : BCSteeringBehavior
    {
        public Vector2 fleePos;

        public BCBehaviorFlee2D(BCSkirmishAgent agent, float behaviorMaxForce, Vector2 fleePos)
            : base(agent, behaviorMaxForce)
        {
            this.fleePos = fleePos;
        }

        protected override void getSteeringForceImpl(out Vector3 steeringForce, out bool isForceAuxiliary)
        {
            isForceAuxiliary = false;

            Vector2 goalVelocity = agent.getPosition2D() - fleePos;
            // On fleePos itself there is no away direction, so the diagonal (1,1) is used and
            // Normalize never divides by zero.
            if (goalVelocity == Vector2.Zero)
            {
                goalVelocity = Vector2.One;
            }
            goalVelocity.Normalize();
            goalVelocity *= behaviorMaxForce;

            steeringForce = new Vector3(goalVelocity.X, 0, goalVelocity.Y);
        }

    }
}
