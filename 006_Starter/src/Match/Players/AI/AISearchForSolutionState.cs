/*
 * AI behaviour that wanders the maze graph toward the player's end node, acting like a searcher
 * with limited sight. Each reached destination is marked visited. Every few arrivals the AI pauses
 * for searchTime seconds, runs an immediate search to the end, and heads straight there if the
 * route has fewer than maxSight edges. Otherwise it moves to a random neighbour, preferring an
 * unvisited one; when only visited neighbours are left, onAutomaticRelease rebuilds the visited
 * marks. update only reports the chosen destination, or -1 while thinking, and whether the end has
 * been chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Util;
using SyveVel.Util.Sort.Graph;
using Microsoft.Xna.Framework;

namespace Starter.Match.Players.AI
{
    public class AISearchForSolutionState : AIState
    {
        private static Random random = new Random();

        /// <summary>
        /// Reused scratch list holding the current node's edges, so that one of them can be picked
        /// by a random index.
        /// </summary>
        private List<BCGraphEdge<float>> auxEdgesList = new List<BCGraphEdge<float>>();
        /// <summary>
        /// Indexed by graph node and sized to the graph's maximum size. True means the random walk
        /// avoids that node.
        /// </summary>
        private bool[] visited;
        /// <summary>
        /// The node the AI is heading to or last reached. It starts at the player's start node.
        /// </summary>
        private int currentDestination;

        private BCPooledLinkedList<BCGraphEdge<float>> auxSearchRoute = new BCPooledLinkedList<BCGraphEdge<float>>();
        private float searchTime;
        /// <summary>
        /// Positive while the AI is thinking; during that time update reports no destination.
        /// </summary>
        private float searchTimeLeft;
        private int maxSight;
        private int stepsBeforeThink;
        /// <summary>
        /// Arrivals left before the next search. It starts at 0, so the very first arrival triggers
        /// a search.
        /// </summary>
        private int currentTravel;

        public AISearchForSolutionState(
            Player player,
            int maxSight,
            int stepsBeforeThink,
            float searchTime
            )
            : base(player)
        {
            this.maxSight = maxSight;
            this.searchTime = searchTime;
            this.stepsBeforeThink = stepsBeforeThink;

            visited = new bool[player.getMaze().mazeGraph.getMaxSize()];
            currentDestination = player.getStart();
        }

        public override void update(GameTime gameTime, out int destination, out bool success)
        {
            // Update search time
            searchTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Destination
            if (searchTimeLeft > 0)
            {
                // -1 means no destination, so the player waits for the rest of the search time.
                destination = -1;
            }
            else
            {
                destination = currentDestination;
            }

            // Report success
            success = done();
        }

        public override void onDestinationReached()
        {
            // Mark visited
            visited[currentDestination] = true;

            // Exit on done
            if (done())
            {
                // Once the end has been chosen, no further wandering or searching happens.
                return;
            }

            // If we are currently searching for a path, our current position doesn't matter
            if (searchTimeLeft > 0)
            {
                return;
            }

            // Example: the counter is set to stepsBeforeThink 2 and drops to 1 and then 0 on the
            // next two arrivals, which both move randomly. The third arrival takes it to -1, which
            // triggers a search again.
            currentTravel--;
            if (currentTravel < 0)
            {
                // Set search time
                searchTimeLeft = searchTime;

                // Reset travel
                currentTravel = stepsBeforeThink;

                // Immediate search
                bool success;
                float distance;
                // The route is only measured here and then cleared; the AI does not follow it edge
                // by edge.
                player.getMaze().performImmediateSearch(currentDestination, player.getEnd(), auxSearchRoute, out success, out distance);

                // Test viability
                if (auxSearchRoute.Count() < maxSight)
                {
                    currentDestination = player.getEnd();
                }

                auxSearchRoute.clear();
                return;
            }

            // Not found, continue search

            // Traverse current edges
            int edgesSourceNode = currentDestination;
            BCPooledListIterator<BCGraphEdge<float>> currNodEdges = player.getMaze().mazeGraph.getNode(edgesSourceNode).popEdgeIterator();
            auxEdgesList.Clear();
            // Remembers the last unvisited neighbour seen, or stays -1 if every neighbour has been
            // visited.
            int unvisited = -1;
            while (!currNodEdges.hasEnded())
            {
                if (!visited[currNodEdges.getValue().getDestination()])
                {
                    unvisited = currNodEdges.getValue().getDestination();
                }
                auxEdgesList.Add(currNodEdges.getValue());
                currNodEdges.next();
            }

            // The random pick is made over all edges. If it lands on a visited node, the last
            // unvisited neighbour is used instead, so unvisited nodes are favoured but not chosen
            // evenly.
            int randomDestination = auxEdgesList[random.Next(auxEdgesList.Count)].getDestination();
            if (visited[randomDestination])
            {
                randomDestination = unvisited;
            }

            if (randomDestination == -1)
            {
                // All neighbours are visited: instead of moving, the AI rebuilds its visited marks
                // around the blob's position.
                onAutomaticRelease();
            }
            else
            {
                currentDestination = randomDestination;
                // The node is marked when it is chosen as well as on arrival, so the next random
                // pick already treats it as visited.
                visited[currentDestination] = true;
            }

            // Release edges iterator
            player.getMaze().mazeGraph.getNode(edgesSourceNode).pushEdgeIterator(currNodEdges);
        }

        /*
         * Is search complete?
         */
        public bool done()
        {
            return currentDestination == player.getEnd();
        }

        /// <summary>
        /// Restarts the walk from the node the blob is heading to. Nodes on the route from there
        /// back to the start are marked visited. Then the route from there to the end is unmarked,
        /// along with the blob's current start and end nodes, so later random steps avoid the way
        /// back but may take the way forward.
        /// </summary>
        public override void onAutomaticRelease()
        {
            currentDestination = player.getBlob().getCurrentEndNode();

            // Release the nodes in the route
            bool success;
            float distance;
            player.getMaze().performImmediateSearch(currentDestination, player.getStart(), auxSearchRoute, out success, out distance);
            LinkedListNode<BCGraphEdge<float>> current;
            // Drains the route, marking both ends of each edge; removing the first node each time
            // empties the list, leaving it ready for the next search.
            while (auxSearchRoute.Count() > 0)
            {
                current = auxSearchRoute.First();

                visited[current.Value.getSource()] = true;
                visited[current.Value.getDestination()] = true;

                auxSearchRoute.Remove(current);
            }


            // Block the path from the end position to the entrance
            player.getMaze().performImmediateSearch(currentDestination, player.getEnd(), auxSearchRoute, out success, out distance);
            while (auxSearchRoute.Count() > 0)
            {
                current = auxSearchRoute.First();

                visited[current.Value.getSource()] = false;
                visited[current.Value.getDestination()] = false;

                auxSearchRoute.Remove(current);
            }
            // Both nodes of the blob's current edge are unmarked, so neither is avoided when the
            // next neighbour is picked.
            visited[player.getBlob().getCurrentStartNode()] = false;
            visited[player.getBlob().getCurrentEndNode()] = false;
        }
    }
}
