using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveVel.Util.Sort.Graph.SearchStrategies
{
    /// <summary>
    /// Per-node search state. The stamp marks which search wrote it; older stamps mean the data is
    /// stale.
    /// </summary>
    public class BCDijkstaEntry<E>
    {
        public BCGraphEdge<E> sptEdge = null;
        public LinkedListNode<BCGraphEdge<E>> frontierNode = null;
        public float costFromSource;
        public float costWithHeuristic;
        public long stamp;

        public override string ToString()
        {
            return sptEdge + ", " + costFromSource + ", " + costWithHeuristic + " > " + stamp;
        }
    }

    /// <summary>
    /// Shortest-path search over node indices below maxSize. Entries are reused across searches and
    /// invalidated by bumping stamp rather than clearing the array.
    /// </summary>
    public class BCDijkstraStrategy<E>
    {
        public long stamp = 0;

        //Contains the information about the nodes and the nodes we've visited so far to build a path.
        private BCDijkstaEntry<E>[] entries;

        //The frontier that contains the unvisited nodes and their costs
        private BCPooledLinkedList<BCGraphEdge<E>> frontier = new BCPooledLinkedList<BCGraphEdge<E>>();
        /// <summary>
        /// Reused self-loop edge on the source that seeds the frontier.
        /// </summary>
        private BCGraphEdge<E> firstEdge = new BCGraphEdge<E>();

        public BCDijkstraStrategy(int maxSize)
        {
            entries = new BCDijkstaEntry<E>[maxSize];
        }

        public void search<N>(BCGraph<N,E> graph, int source, int destination, BCDijkstraHeuristic<E> heuristic)
        {
            //This stamp will be checked to ensure that we are not using old data
            stamp++;
            frontier.clear();

            //We build a dummy edge that will trigger the algorithm
            firstEdge.source = source;
            // The source reaches itself at cost zero, so it is popped first and gets a non-null
            // sptEdge.
            firstEdge.destination = source;
            firstEdge.cost = 0;

            //We initiate the source cost
            if (entries[source] == null)
            {
                // The source's costs must be set before seeding, because addEdgeToFrontier reads
                // the edge source's cost.
                entries[source] = new BCDijkstaEntry<E>();
            }

            entries[source].costFromSource = 0;
            entries[source].costWithHeuristic = 0;

            //We add the dummy edge in the frontier.
            addEdgeToFrontier(firstEdge, heuristic);

            //implementation of dijkstra's algorithm
            while (frontier.Count() > 0)
            {
                //We pop the most tentative edge of the SPT from the frontier
                LinkedListNode<BCGraphEdge<E>> node = frontier.First();
                frontier.Remove(node);
                // Once popped, a node's path is final; later edges to it are ignored.
                entries[node.Value.destination].sptEdge = node.Value;

                //When we arrive to the destination
                if (node.Value.destination.Equals(destination))
                {
                    return;
                }

                //We iterate through every edge of the last node in the SPT
                BCPooledListIterator<BCGraphEdge<E>> edges = graph.getNode(node.Value.destination).popEdgeIterator();
                while (!edges.hasEnded())
                {
                    addEdgeToFrontier(edges.getValue(), heuristic);
                    edges.next();
                }

                graph.getNode(node.Value.destination).pushEdgeIterator(edges);
            }
        }

        /// <summary>
        /// Gets the built route
        /// </summary>
        /// <param name="route">The list that will hold the route</param>
        /// <param name="source">The source node</param>
        /// <param name="destination">The destination node</param>
        /// <param name="totalCost">The total cost</param>
        /// <param name="totalCostWithHeuristic">The total cost with heuristic</param>
        /// <returns></returns>
        public bool getRoute(BCPooledLinkedList<BCGraphEdge<E>> route, int source, int destination, out float totalCost, out float totalCostWithHeuristic)
        {
            // Returns false when the destination was not reached in the latest search. The route
            // runs from the source's self edge to the destination.
            route.clear();

            BCDijkstaEntry<E> entry = entries[destination];

            //Check that we have entries for the destination.
            if (entry == null || entry.sptEdge == null || entry.stamp < stamp)
            {
                totalCost = 0;
                totalCostWithHeuristic = 0;

                return false;
            }
            else
            {
                totalCost = entry.costFromSource;
                totalCostWithHeuristic = entry.costWithHeuristic;

                // Walks parent edges back until the edge whose source is the source node, which is
                // the seed self edge.
                while (entry.sptEdge.source != source)
                {
                    route.AddFirst(entry.sptEdge);
                    entry = entries[entry.sptEdge.source];

                    // A stale entry on the way means the chain mixes searches, so the route is
                    // rejected.
                    if (entry.stamp < stamp)
                    {
                        return false;
                    }
                }

                route.AddFirst(entry.sptEdge);
            }

            return true;
        }

        private void addEdgeToFrontier(BCGraphEdge<E> edge, BCDijkstraHeuristic<E> heuristic)
        {
            if (entries[edge.destination] == null)
            {
                entries[edge.destination] = new BCDijkstaEntry<E>();
            }

            // First touch in this search resets the entry; only after the reset are its fields
            // trusted.
            if (entries[edge.destination].stamp < stamp)
            {
                entries[edge.destination].stamp = stamp;
                entries[edge.destination].frontierNode = null;
                entries[edge.destination].sptEdge = null;
            }

            //If we've already discovered the node, we do not consider it
            if (entries[edge.destination].sptEdge != null)
            {
                return;
            }

            //If we haven't popped the node yet but there's a better path to get to the destination: 
            //we update the frontier node and the corresponding costs.
            if (entries[edge.destination].frontierNode == null || entries[edge.destination].costFromSource > entries[edge.source].costFromSource + edge.cost)
            {
                entries[edge.destination].costFromSource = entries[edge.source].costFromSource + edge.cost;
                // With no heuristic this is plain Dijkstra: the sort key equals the cost from the
                // source.
                entries[edge.destination].costWithHeuristic = (heuristic == null) ? entries[edge.destination].costFromSource : entries[edge.destination].costFromSource + heuristic.getHeuristic(edge, entries[edge.source].sptEdge, entries[edge.source].costFromSource, entries[edge.source].costWithHeuristic);

                if (entries[edge.destination].frontierNode != null)
                {
                    frontier.Remove(entries[edge.destination].frontierNode);
                }

                //We sort the frontier.
                bool topAdded = false;
                // Insertion is linear. Equal keys go after existing ones, so ties are popped
                // first-in-first-out.
                for (LinkedListNode<BCGraphEdge<E>> node = frontier.First(); node != null; node = node.Next)
                {
                    if (entries[edge.destination].costWithHeuristic < entries[node.Value.destination].costWithHeuristic)
                    {
                        entries[edge.destination].frontierNode = frontier.AddBefore(node, edge);
                        topAdded = true;
                        break;
                    }
                }

                if (!topAdded)
                {
                    entries[edge.destination].frontierNode = frontier.AddLast(edge);
                }
            }
        }
    }
}
