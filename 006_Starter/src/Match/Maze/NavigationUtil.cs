/*
 * Turns a precomputed route through the maze graph into a unit steering direction for an agent at
 * position. With an empty route the agent heads straight for endPosition and asks for a new
 * search. Otherwise the route's first edge is compared with the edge the agent is on
 * (currentStartNode to currentEndNode) to choose which segment to steer along. The private helper
 * then aims at a point on that segment. The public method may remove the first edge from the
 * caller's list, so the route is used up as the agent advances.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Util.Sort.Graph;
using SyveVel.Util;

namespace Starter.Match.Maze
{
    public class NavigationUtil
    {
        public static void getDesiredDirection(LogicMaze maze, 
            BCPooledLinkedList<BCGraphEdge<float>> currentRoute, int currentStartNode, int currentEndNode,
            Vector3 position, Vector3 endPosition, out Vector3 desiredDirection, out bool searchNeeded)
        {
            // Empty route: aim straight at the goal and signal that a search must run.
            if (currentRoute.Count() == 0)
            {
                desiredDirection = endPosition - position;
                desiredDirection.Normalize();
                searchNeeded = true;
                return;
            }

            // Out parameters must be assigned on every path; every branch below overwrites this
            // zero.
            desiredDirection = Vector3.Zero;

            BCGraphEdge<float> top = currentRoute.First().Value;

            // Each flag records whether one endpoint of the agent's current edge is also an
            // endpoint of the route's first edge.
            bool sourceInTop = false;
            bool destInTop = false;
            if (currentStartNode == top.getSource() || currentStartNode == top.getDestination())
            {
                sourceInTop = true;
            }
            if (currentEndNode == top.getSource() || currentEndNode == top.getDestination())
            {
                destInTop = true;
            }

            Vector3 source = maze.mazeGraph.getNode(top.getSource()).getData().position; // LLG position
            Vector3 dest = maze.mazeGraph.getNode(top.getDestination()).getData().position; // LLG position

            // A current edge that shares no node with the first route edge means the route no
            // longer starts where the agent is, so a search is requested. Steering still falls
            // through to the else branch below.
            if (!sourceInTop && !destInTop)
            {
                searchNeeded = true;
            }
            else
            {
                searchNeeded = false;
            }

            // Both current nodes appear in the first edge, so the agent is on that very edge.
            if (sourceInTop && destInTop)
            {
                // Only one edge remains: steer straight along it from source to dest.
                if (currentRoute.First().Next == null)
                {
                    desiredDirection = dest - source;
                }
                else
                {
                    // route involving just one edge, cur->end, cur->start
                    BCGraphEdge<float> secondTop = currentRoute.First().Next.Value;

                    // tail is the far end of the second route edge, so the agent steers along the
                    // segment from dest to tail.
                    Vector3 tail = maze.mazeGraph.getNode(secondTop.getDestination()).getData().position; // LLG position

                    // In both branches prePosition ends up as the position of the first edge's
                    // source node, which is the node behind the agent.
                    Vector3 prePosition;
                    // the idea is to go from cur to end through start
                    if (currentStartNode == top.getDestination())
                    {
                        prePosition = maze.mazeGraph.getNode(currentEndNode).getData().position; // LLG position
                    }
                    else
                    {
                        prePosition = maze.mazeGraph.getNode(currentStartNode).getData().position; // LLG position
                    }

                    desiredDirection = getDesiredDirection(position, prePosition, dest, tail);

                    // given a series of consecutive edges, navigation can try to go the wrong way
                    // to fix that, remove any edge that instanly takes you away from the direction of your goal
                    float srcDist = Vector3.Distance(source, position);
                    float destDist = Vector3.Distance(dest, position);
                    if (destDist < srcDist)
                    {
                        currentRoute.Remove(currentRoute.First());
                    }
                }
            }
            else
            {
                // Here the agent's edge shares at most one node with the first route edge.
                // prePosition is the current-edge node that is not the first edge's source, or
                // currentStartNode when neither node is that source.
                Vector3 prePosition;
                if (currentStartNode == top.getSource())
                {
                    prePosition = maze.mazeGraph.getNode(currentEndNode).getData().position; // LLG position
                }
                else
                {
                    prePosition = maze.mazeGraph.getNode(currentStartNode).getData().position; // LLG position
                }

                desiredDirection = getDesiredDirection(position, prePosition, source, dest);
            }

            // Normalizing means callers always get a unit direction; the length of the steering
            // offset is discarded.
            desiredDirection.Normalize();
        }

        private static Vector3 getDesiredDirection(Vector3 position, Vector3 previous, Vector3 start, Vector3 end)
        {
            // place position 2 unities away from the start point
            Vector3 temp = previous - start;
            // When previous coincides with start the offset has no direction, so the position is
            // not shifted.
            if (temp.LengthSquared() > SyveVel.Common.BCMathUtil.EPSILON)
            {
                temp.Normalize();
                position += temp * 2;
            }

            float totalDist = Vector3.Distance(start, end);
            float currentDist = Vector3.Distance(position, start);
            // Worked example: start (0,0,0), end (10,0,0), no shift, position (4,3,0). currentDist
            // is 5 and totalDist is 10, so distRatio is 0.5, the target is (9.5,0,0) and the
            // result is (5.5,-3,0).
            float distRatio = currentDist / totalDist;

            temp = start - end;
            temp /= totalDist;
            // temp is a unit vector pointing from end back toward start, so newPosition lies
            // distRatio units from end toward start, not a fraction of the segment.
            Vector3 newPosition = end + temp * distRatio;

            return newPosition - position;
        }
    }
}
