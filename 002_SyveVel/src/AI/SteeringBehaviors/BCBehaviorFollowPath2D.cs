using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SyveVel.AI.SkirmishSpace;
using SyveVel.Util;

using SyveVel.Debug;


namespace SyveVel.AI.SteeringBehaviors
{
    public class BCBehaviorFollowPath2D : BCSteeringBehavior
    {
        // List of points in the form of PAIRS < AB >. The Phantom points are the map's nodes and the real ones are the
        // 3D adjusted points. For imperfect terrains it might we worth to check the difference of y below some epsilon prior to adding
        // prevent path explosion
        public BCPooledLinkedList<BCPair<Vector2, Vector2>> path;

        /// <summary>
        /// Since our nodes are all ground-based (or 2D), just the 2D positions are often used. The X on our
        /// vector2s is  vector3.X and the y is the vector3.z!
        /// </summary>        
        BCBehaviorSeek2D seek;

        Vector3[] batch = new Vector3[] { Vector3.Zero, Vector3.Zero };

        public BCBehaviorFollowPath2D(BCSkirmishAgent agent, float behaviorMaxForce,
                                     BCPooledLinkedList<BCPair<Vector2, Vector2>> path)
            : base(agent, behaviorMaxForce)
        {
            this.path = path;
            this.seek = new BCBehaviorSeek2D(agent, behaviorMaxForce, Vector2.Zero);
        }
        
        protected override void getSteeringForceImpl(out Vector3 steeringForce, out bool isForceAuxiliary)
        {
            // No more nodes in path
            if (path.Count() == 0)
            {
                isForceAuxiliary = false;
                steeringForce = Vector3.Zero;
                return;
            }

            var thisNode = path.First();
            // A waypoint counts as reached within √(1/8) ≈ 0.35 of the segment length; for example
            // a segment of length 8 gives a radius of about 2.83 around b.
            float lengthSQ = (thisNode.Value.b - thisNode.Value.a).LengthSquared() / 8;
            if (Vector2.DistanceSquared(agent.getPosition2D(), thisNode.Value.b) < lengthSQ)
            {
                // At most one waypoint is consumed per call.
                path.Remove(thisNode);

                thisNode = path.First();
            }

            // Once the last node is removed, the seek keeps its previous target for this one step.
            if (thisNode != null)
            {
                seek.targetPos = thisNode.Value.b;
            }

            seek.getSteeringForce(out steeringForce, out isForceAuxiliary);
        }

        public override void drawForce(GraphicsDevice device, float lengthModulator)
        {
            base.drawForce(device, lengthModulator);

            // Drawing the rest of the path as well            
            for (LinkedListNode<BCPair<Vector2, Vector2>> node = path.First(); node != null; node = node.Next)
            {
                // The 2D Y holds world Z, and the line is drawn at world Y = 0.
                batch[0].X = node.Value.a.X;
                batch[0].Z = node.Value.a.Y;

                batch[1].X = node.Value.b.X;
                batch[1].Z = node.Value.b.Y;

                BCDrawUtil.drawLineBatch(batch, Color.Black, device);
            }
        }
    }
}
