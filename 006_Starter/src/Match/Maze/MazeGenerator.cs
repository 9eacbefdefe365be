/*
 * Carves a maze into a graph using a randomised depth-first search, then removes every unused edge
 * whose cost is negative. The search keeps a stack of VisitedNode entries, each holding its node's
 * edges in random order. The top entry gives one edge per step and is popped once it has none
 * left. An edge leading to an unvisited node becomes a passage: its cost is set to 1 in both
 * directions and the target node is pushed. Edges that should disappear must therefore start with
 * a negative cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Util;
using SyveVel.Util.Sort.Graph;
namespace Starter.Match.Maze
{
    public class MazeGenerator<N, E>
    {
        public static void generateMaze(BCGraph<N, E> graph, int start)
        {
            // The array is indexed by node id, so start must be below getMaxSize.
            bool[] visited = new bool[graph.getMaxSize()];
            visited[start] = true;
            BCPooledLinkedList<VisitedNode<N,E>> stack = new BCPooledLinkedList<VisitedNode<N,E>>();
            VisitedNode<N,E> visitedNode = new VisitedNode<N,E>(graph.getNode(start));
            stack.AddLast(visitedNode);
            while (stack.Count() > 0)
            {

                LinkedListNode<VisitedNode<N, E>> last = stack.Last();
                BCGraphEdge<E> randomEdge = last.Value.getRandomEdge();
                if (randomEdge == null)
                {
                    stack.Remove(last);
                }
                else
                {
                    // Edges that reach an already visited node are dropped, so the carved passages
                    // form a tree with no loops.
                    if (!visited[randomEdge.getDestination()])
                    {
                        visited[randomEdge.getDestination()] = true;
                        graph.getNode(randomEdge.getSource()).updateEdge(randomEdge.getDestination(), 1, randomEdge.getEdgeData());
                        graph.getNode(randomEdge.getDestination()).updateEdge(randomEdge.getSource(), 1, randomEdge.getEdgeData());

                        visitedNode = new VisitedNode<N, E>(graph.getNode(randomEdge.getDestination()));
                        stack.AddLast(visitedNode);
                    }
                }
            }

            // Destinations are collected first and removed after the walk, so a node's edge list
            // is not changed while its iterator is in use.
            BCPooledLinkedList<int> listToRemoveEdge = new BCPooledLinkedList<int>();
            for (int i = 0; i < graph.getMaxSize(); i++)
            {
                if (graph.getNode(i) != null)
                {
                    listToRemoveEdge.clear();

                    BCPooledListIterator<BCGraphEdge<E>> iter = graph.getNode(i).popEdgeIterator();
                    while (!iter.hasEnded())
                    {
                        if (iter.getValue().getCost() < 0)
                        {
                            listToRemoveEdge.AddLast(iter.getValue().getDestination());
                        }

                        iter.next();

                    }

                    while (listToRemoveEdge.Count() > 0)
                    {
                        graph.getNode(i).removeEdge(listToRemoveEdge.First().Value);
                        // The reverse edge is removed as well, so both endpoints stay consistent.
                        graph.getNode(listToRemoveEdge.First().Value).removeEdge(i);
                        listToRemoveEdge.Remove(listToRemoveEdge.First());
                    }

                    graph.getNode(i).pushEdgeIterator(iter);
                }
            }
        }

    }
}
