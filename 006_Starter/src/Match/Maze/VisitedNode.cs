/*
 * Hands a graph node's edges to the maze generator in random order. The constructor tags each edge
 * with a random number and keeps the list sorted by that number. getRandomEdge removes and returns
 * the edge with the smallest number, so each edge is returned at most once, and null means all of
 * them have been handed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Util;
using SyveVel.Util.Sort.Graph;

namespace Starter.Match.Maze
{
    public class OrderedEdge<E>
    {
        public BCGraphEdge<E> edge;
        public double descriptor;
    }

    public class VisitedNode<N, E>
    {
        /// <summary>
        /// One generator is shared by every VisitedNode.
        /// </summary>
        private static Random random = new Random();

        public BCGraphNode<N, E> visited;
        private BCPooledLinkedList<OrderedEdge<E>> edgesToVisit = new BCPooledLinkedList<OrderedEdge<E>>();

        public VisitedNode(BCGraphNode<N, E> visited)
        {
            this.visited = visited;

            BCPooledListIterator<BCGraphEdge<E>> iter = visited.popEdgeIterator();
            while (!iter.hasEnded())
            {
                insertOrdered(iter.getValue(), random.NextDouble());
                iter.next();
            }
            // The iterator taken from the node is handed back after the walk.
            visited.pushEdgeIterator(iter);
        }

        /// <summary>
        /// Insertion into the sorted list: it walks to the first descriptor greater than the new
        /// one and inserts before it, so equal descriptors keep their arrival order. For example,
        /// with 0.2 and 0.7 stored, 0.5 stops at 0.7 and goes between them.
        /// </summary>
        private void insertOrdered(BCGraphEdge<E> edge, double descriptor)
        {
            OrderedEdge<E> newEdge = new OrderedEdge<E>();
            newEdge.descriptor = descriptor;
            newEdge.edge = edge;

            LinkedListNode<OrderedEdge<E>> internalIterator = edgesToVisit.First();
            while (internalIterator != null)
            {
                if (internalIterator.Value.descriptor > descriptor)
                {
                    break;
                }
                internalIterator = internalIterator.Next;
            }

            if (internalIterator == null)
            {
                edgesToVisit.AddLast(newEdge);
            }
            else
            {
                edgesToVisit.AddBefore(internalIterator, newEdge);
            }
        }

        public int getUnvisitedEdgeCount()
        {
            return edgesToVisit.Count();
        }

        public BCGraphEdge<E> getRandomEdge()
        {
            BCGraphEdge<E> next = null;

            if (edgesToVisit.Count() > 0)
            {
                LinkedListNode<OrderedEdge<E>> iterator = edgesToVisit.First();
                next = iterator.Value.edge;
                edgesToVisit.Remove(iterator);
            }

            return next;
        }

    }
}
