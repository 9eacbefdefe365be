using System;
using Microsoft.Xna.Framework;
using SyveVel.Util;
using SyveVel.Util.Sort.Graph;
using Starter.Match.Util;

namespace Starter.Match.Maze
{
    /// <summary>
    /// Something that moves along the maze graph. It always lies on the edge from currentStartNode
    /// to currentEndNode, the node it is heading for, and can steer along a route to the node its
    /// DestinationResolver gives.
    /// </summary>
    public abstract class MovingObject
    {
        /// <summary>
        /// Most nodes passed in one move, so a long step can turn a few corners but never loops.
        /// </summary>
        private const int MAX_NODES_PER_MOVE = 4;
        /// <summary>
        /// Distances below this count as no movement.
        /// </summary>
        private const float MIN_MOVEMENT = 0.0001f;

        protected LogicMaze maze;
        protected Vector3 position;
        protected int currentStartNode;
        protected int currentEndNode;

        private DestinationResolver destinationResolver;
        private BCPooledLinkedList<BCGraphEdge<float>> currentRoute = new BCPooledLinkedList<BCGraphEdge<float>>();
        /// <summary>
        /// The node currentRoute leads to, or -1 when there is no route.
        /// </summary>
        private int routeDestination = -1;
        private bool searchNeeded;

        /// <summary>
        /// Places the object on a node, on the edge from it that best follows direction. There is
        /// no destination to steer to until the other reset gives one.
        /// </summary>
        protected void reset(LogicMaze maze, int node, Vector3 position, Vector3 direction)
        {
            reset(maze, node, node, position, null);
            currentEndNode = getBestNeighbour(node, direction, -2);
            // A node without edges keeps the object on it.
            if (currentEndNode == -1)
            {
                currentEndNode = node;
            }
        }

        /// <summary>
        /// Places the object on the edge between the two nodes and drops the old route, so the
        /// next calculateDirection searches one to the resolver's destination.
        /// </summary>
        protected void reset(LogicMaze maze, int startNode, int endNode, Vector3 position, DestinationResolver destinationResolver)
        {
            this.maze = maze;
            this.currentStartNode = startNode;
            this.currentEndNode = endNode;
            this.position = position;
            this.destinationResolver = destinationResolver;
            currentRoute.clear();
            routeDestination = -1;
        }

        /// <summary>
        /// Unit direction toward the resolver's destination along the maze, or zero once the
        /// object stands on it. The route is searched again when the destination changes or when
        /// navigation says it no longer starts where the object is.
        /// </summary>
        protected Vector3 calculateDirection()
        {
            int destination = destinationResolver.getDestination();
            Vector3 destinationPosition = getNodePosition(destination);
            Vector3 direction;
            // On the destination's own edge the way is straight; this also avoids a search from a
            // node to itself, whose one-edge route navigation can't follow.
            if (destination == currentStartNode || destination == currentEndNode)
            {
                direction = destinationPosition - position;
                if (direction.LengthSquared() < MIN_MOVEMENT * MIN_MOVEMENT)
                {
                    return Vector3.Zero;
                }
                direction.Normalize();
                return direction;
            }

            if (searchNeeded || destination != routeDestination)
            {
                bool success;
                float cost;
                maze.performImmediateSearch(currentStartNode, destination, currentRoute, out success, out cost);
                routeDestination = success ? destination : -1;
            }

            NavigationUtil.getDesiredDirection(maze, currentRoute, currentStartNode, currentEndNode,
                position, destinationPosition, out direction, out searchNeeded);
            return direction;
        }

        /// <summary>
        /// Moves by the part of movement that lies along the current edge. Moving backwards turns
        /// the edge round, so currentEndNode stays the node ahead. At that node the rest of the
        /// move goes on along the edge that best follows movement, or stops there if no edge leads
        /// forward. Returns whether the position changed.
        /// </summary>
        protected bool moveInGraph(Vector3 movement)
        {
            Vector3 lastPosition = position;
            for (int i = 0; i < MAX_NODES_PER_MOVE; i++)
            {
                Vector3 start = getNodePosition(currentStartNode);
                Vector3 end = getNodePosition(currentEndNode);
                float length = Vector3.Distance(start, end);
                if (length < MIN_MOVEMENT)
                {
                    break;
                }
                Vector3 edgeDirection = (end - start) / length;
                float travelled = Math.Max(0, Math.Min(length, Vector3.Dot(position - start, edgeDirection)));
                float step = Vector3.Dot(movement, edgeDirection);
                // Standing on the node ahead, the whole move goes on from it, along whichever edge
                // follows it best (a turn needs no part of it along this edge).
                bool onEnd = travelled > length - MIN_MOVEMENT;
                if (step < 0 && !onEnd)
                {
                    int node = currentStartNode;
                    currentStartNode = currentEndNode;
                    currentEndNode = node;
                    Vector3 aux = start;
                    start = end;
                    end = aux;
                    edgeDirection = -edgeDirection;
                    travelled = length - travelled;
                    step = -step;
                }

                if (!onEnd && travelled + step <= length)
                {
                    position = start + edgeDirection * (travelled + step);
                    break;
                }

                // The node ahead is reached; what is left of the move carries on from there.
                position = end;
                if (!onEnd)
                {
                    movement *= 1 - (length - travelled) / step;
                }
                int next = getBestNeighbour(currentEndNode, movement, 0);
                if (next == -1)
                {
                    break;
                }
                currentStartNode = currentEndNode;
                currentEndNode = next;
            }
            return Vector3.DistanceSquared(position, lastPosition) > MIN_MOVEMENT * MIN_MOVEMENT;
        }

        /// <summary>
        /// The neighbour of node whose edge best follows direction, or -1 when no edge's cosine
        /// with it is above minimumAlignment.
        /// </summary>
        private int getBestNeighbour(int node, Vector3 direction, float minimumAlignment)
        {
            if (direction.LengthSquared() > 0)
            {
                direction.Normalize();
            }
            Vector3 nodePosition = getNodePosition(node);
            int best = -1;
            float bestAlignment = minimumAlignment;

            // The iterator comes from the node's pool, so it is handed back after the walk.
            BCGraphNode<MazeNode, float> graphNode = maze.mazeGraph.getNode(node);
            BCPooledListIterator<BCGraphEdge<float>> iter = graphNode.popEdgeIterator();
            while (!iter.hasEnded())
            {
                int neighbour = iter.getValue().getDestination() == node ? iter.getValue().getSource() : iter.getValue().getDestination();
                Vector3 edgeDirection = getNodePosition(neighbour) - nodePosition;
                edgeDirection.Normalize();
                float alignment = Vector3.Dot(edgeDirection, direction);
                if (alignment > bestAlignment)
                {
                    best = neighbour;
                    bestAlignment = alignment;
                }
                iter.next();
            }
            graphNode.pushEdgeIterator(iter);
            return best;
        }

        private Vector3 getNodePosition(int node)
        {
            return maze.mazeGraph.getNode(node).getData().position;
        }
    }
}
