/*
 * Produces a fixed-size pull toward targetPos on the XZ plane: the offset from the agent is
 * normalized, scaled to behaviorMaxForce and put in X and Z with Y zero.
 */
using System;

using Microsoft.Xna.Framework;

using SyveVel.AI.SkirmishSpace;
using SyveVel.AI.SteeringBehaviors.Util;

namespace SyveVel.AI.SteeringBehaviors
{
    public class BCBehaviorSeek2D : BCSteeringBehavior, BCTargetResolver
    {   
        public Vector2 targetPos;

        public BCBehaviorSeek2D(BCSkirmishAgent agent, float behaviorMaxForce, Vector2 targetPos) : base(agent, behaviorMaxForce)
        {
            this.targetPos = targetPos;
        }

        protected override void getSteeringForceImpl(out Vector3 steeringForce, out bool isForceAuxiliary)
        {
            isForceAuxiliary = false;
            Vector2 directionHolder = targetPos - agent.getPosition2D();
            // At the target the offset is zero and normalizing it would divide by zero, so zero
            // force is returned.
            if (directionHolder == Vector2.Zero)
            {
                steeringForce = Vector3.Zero;
                return;
            }
            directionHolder.Normalize();
            directionHolder *= behaviorMaxForce;
            steeringForce = new Vector3(directionHolder.X, 0,directionHolder.Y);
        }

        public Vector2 getTarget()
        {
            return targetPos;
        }
    }
}
