/*
 * Steers a blob toward a target maze node by choosing how to rotate the maze. When the objective
 * changes, a route is searched from the blob's current start node and a time budget of one second
 * per edge is set. Each call takes the desired direction along the route into the maze's current
 * frame and turns it into an axis and an angle toward Down, clamped by a speed limit. That limit
 * rises once the budget runs out. init or setDestination sets the target, and -1 means no
 * rotation. Reaching the target raises onDestinationReached for subclasses.
 */
using Starter.Match.Players;
using Starter.Match.Blob;
using Starter.Match.Maze;
using Microsoft.Xna.Framework;
using SyveVel.Util.Sort.Graph;
using SyveVel.Util;
using System;
using SyveVel.Environment.Camera;
using SyveVel.Common;

namespace Starter.Match.Players.AI
{
    /// <summary>
    /// A type of commander that controls the maze to give a route for the blob.
    /// </summary>
    public class AICommander : Commander
    {
        /// <summary>
        /// Per-call cap on rotationAmmount, in radians, while on schedule.
        /// </summary>
        const float NORMAL_SPEED = 1f;
        /// <summary>
        /// Seconds budgeted per route edge when computing expectedTime.
        /// </summary>
        const float TIME_PER_EDGE = 1f;

        /// <summary>
        /// Reused route buffer, refilled by performImmediateSearch whenever replanning happens.
        /// </summary>
        BCPooledLinkedList<BCGraphEdge<float>> currentRoute = new BCPooledLinkedList<BCGraphEdge<float>>();
        int newObjective;
        /// <summary>
        /// Objective the current route was planned for; -1 forces a replan on the next call.
        /// </summary>
        private int lastObjectiveNode = -1;
        /// <summary>
        /// Countdown in seconds; once below zero the speed cap rises to 4.
        /// </summary>
        float expectedTime = 0f;


        public AICommander()
            : base()
        {
        }

        public void init(int firstObjective)
        {
            this.newObjective = firstObjective;
        }

        #region Commander Members

        public override void getMazeTransform(GameTime gameTime, BCCamera camera, LogicMaze maze, LogicBlob myBlob, Matrix lastMazeTransform, out float lookRadiusDelta, out float backOffsetDelta, out Vector3 rotationAxis, out float rotationAmmount, out float maxRotationAmmount)
        {
            lookRadiusDelta = 0f;
            backOffsetDelta = 0f;

            // No objective: zero rotation and no camera change.
            if (newObjective == -1)
            {
                rotationAxis = Vector3.One;
                rotationAmmount = 0f;
                maxRotationAmmount = 0f;
                return;
            }

            // Replans only when the objective changed or a previous call reset lastObjectiveNode.
            if (lastObjectiveNode != newObjective)
            {
                lastObjectiveNode = newObjective;
                bool result;
                float time;
                maze.performImmediateSearch(myBlob.getCurrentStartNode(), lastObjectiveNode, currentRoute, out result, out time);

                // If the route's first edge does not lead to the blob's current end node, the edge
                // from that end node back to its start node is prepended. The scan stops at the
                // first match, and the popped iterator is pushed back whether or not one was
                // found.
                if (currentRoute.First() != null && currentRoute.First().Value.getDestination() != myBlob.getCurrentEndNode())
                {
                    BCGraphNode<MazeNode, float> node = maze.mazeGraph.getNode(myBlob.getCurrentEndNode());
                    BCPooledListIterator<BCGraphEdge<float>> iterator = node.popEdgeIterator();
                    while(iterator.hasEnded() == false)
                    {
                        if (iterator.getValue().getDestination() == myBlob.getCurrentStartNode())
                        {
                            currentRoute.AddFirst(iterator.getValue());
                            break;
                        }
                        iterator.next();
                    }
                    node.pushEdgeIterator(iterator);
                }
				
				// Example: a five-edge route gives a five-second budget.
				expectedTime = currentRoute.Count() * TIME_PER_EDGE;
            }
            
            Vector3 mazeIndependentDirection;
            bool result2;
            // A true result2 resets lastObjectiveNode so the next call searches again even if the
            // objective is unchanged.
            NavigationUtil.getDesiredDirection(maze, currentRoute, myBlob.getCurrentStartNode(), myBlob.getCurrentEndNode(), myBlob.getPosition(), myBlob.getDestination(), out mazeIndependentDirection, out result2);
            if (result2)
            {
                lastObjectiveNode = -1;
            }

            // The route direction is expressed in the maze's last transform, then normalized.
            Vector3 mazeDependentDirection = Vector3.TransformNormal(mazeIndependentDirection, lastMazeTransform);
            mazeDependentDirection.Normalize();

            // When the direction is almost exactly up (its dot with Down is near -1), the cross
            // product with Down is near zero, so Forward is used as the axis instead.
            if (Math.Abs(Vector3.Dot(mazeDependentDirection, Vector3.Down) + 1f) < BCMathUtil.EPSILON)
            {
                rotationAxis = Vector3.Forward;
            }
            else
            {
                rotationAxis = Vector3.Cross(mazeDependentDirection, Vector3.Down);
                rotationAxis.Normalize();
            }

            // Angle to Down in radians, 0 to π; maxRotationAmmount keeps the unclamped value.
            rotationAmmount = (float)Math.Acos(Vector3.Dot(mazeDependentDirection, Vector3.Down));
            maxRotationAmmount = rotationAmmount;

            float speed = NORMAL_SPEED;

            expectedTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (expectedTime < 0f)
            {
                speed = 4f; //go fast.
            }

            // Normally clamps to 1 rad per call. The late-route speed of 4 exceeds π, so it
            // removes the clamp in practice.
            if (rotationAmmount > speed)
            {
                rotationAmmount = speed;
            }

            // Counts as reached when either end of the blob's current edge is the target node.
            if (myBlob.getCurrentStartNode() == lastObjectiveNode
                || myBlob.getCurrentEndNode() == lastObjectiveNode)
            {
                onDestinationReached();
            }
        }

        /// <summary>
        /// A different value triggers a replan on the next getMazeTransform call.
        /// </summary>
        public void setDestination(int destination)
        {
            newObjective = destination;
        }

        /// <summary>
        /// AI commanders never report an attacked player.
        /// </summary>
        public override int getAttackedPlayer()
        {
            return -1;
        }

        #endregion

        /// <summary>
        /// Raised when the player reaches the destination set.
        /// </summary>
        public virtual void onDestinationReached()
        {
        }
    }
}
