/*
 * Steers the agent away from where a pursuer is predicted to be. It places a flee target ahead of
 * the pursuer along its heading and delegates to a shared flee behavior. A null pursuer yields
 * zero force.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.AI.SkirmishSpace;

namespace SyveVel.AI.SteeringBehaviors
{
    public class BCBehaviorEvade2D : BCSteeringBehavior
    {
        public BCSkirmishAgent pursuer;
        private BCBehaviorFlee2D flee;

        public BCBehaviorEvade2D(BCSkirmishAgent agent, float behaviorMaxForce, BCSkirmishAgent pursuer)
            : base(agent, behaviorMaxForce)
        {
            this.pursuer = pursuer;
            flee = new BCBehaviorFlee2D(agent, behaviorMaxForce, Vector2.Zero);
        }

        protected override void getSteeringForceImpl(out Vector3 steeringForce, out bool isForceAuxiliary)
        {
            if (pursuer != null)
            {
                Vector2 displacement = pursuer.getPosition2D() - agent.getPosition2D();

                // The look-ahead grows with distance and with the pursuer's speed, and shrinks
                // with the agent's maximum speed. Max with 1 keeps the divisor at least 1.
                // Example: pursuer speed 2, distance 10, agent max speed 4 gives t = 5.
                float t = pursuer.getSpeed() *
                    displacement.Length() / (Math.Max(1.0f, agent.getMaxSpeed()));

                flee.fleePos = pursuer.getPosition2D() + pursuer.getHeading2D() * t;
                flee.getSteeringForce(out steeringForce, out isForceAuxiliary);
            }
            else
            {
                isForceAuxiliary = false;
                steeringForce = Vector3.Zero;
            }
        }
    }
}
