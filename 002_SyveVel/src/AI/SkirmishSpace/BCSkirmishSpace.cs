using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Debug;
using SyveVel.Util;
using SyveVel.Util.Obstacle;

namespace SyveVel.AI.SkirmishSpace
{
    /// <summary>
    /// A named area of the skirmish world on the XZ plane: the obstacles and walls that agents steer
    /// around, and the agents standing in it. Agents are stamped with the draw number of their last
    /// update; one not updated during a whole draw has left the space.
    /// </summary>
    public class BCSkirmishSpace
    {
        private string name;
        private BCObstacle[] obstacles;
        /// <summary>
        /// Wall segments from a to b, and the normal each one pushes agents along.
        /// </summary>
        private BCPair<Vector3, Vector3>[] walls;
        private Vector3[] normals;

        private List<BCSkirmishAgent> agents = new List<BCSkirmishAgent>();
        private Dictionary<BCSkirmishAgent, long> agentDraws = new Dictionary<BCSkirmishAgent, long>();
        private long lastDraw;

        /// <summary>
        /// obstacles, walls and normals may be null for a space without them.
        /// </summary>
        public BCSkirmishSpace(string name, BCObstacle[] obstacles, BCPair<Vector3, Vector3>[] walls, Vector3[] normals)
        {
            this.name = name;
            this.obstacles = obstacles;
            this.walls = walls;
            this.normals = normals;
        }

        public string getName()
        {
            return name;
        }

        public int getObstacleCount()
        {
            return obstacles == null ? 0 : obstacles.Length;
        }

        public BCObstacle getObstacle(int index)
        {
            return obstacles[index];
        }

        /// <summary>
        /// walls is null when the space has none.
        /// </summary>
        public void getWalls(out BCPair<Vector3, Vector3>[] walls, out Vector3[] normals)
        {
            walls = this.walls;
            normals = this.normals;
        }

        /// <summary>
        /// Marks the agent as standing here during drawNumber, adding it to the space (and the space
        /// to the agent) if it is new. The first update of a later draw first removes the agents
        /// that were not updated during the previous one.
        /// </summary>
        public void updateAgent(long drawNumber, BCSkirmishAgent agent)
        {
            if (drawNumber > lastDraw)
            {
                for (int i = agents.Count - 1; i >= 0; i--)
                {
                    if (agentDraws[agents[i]] < lastDraw)
                    {
                        BCSkirmishAgent gone = agents[i];
                        gone.removeFromSpace(this);
                        forceAgentRemoval(gone);
                    }
                }
                lastDraw = drawNumber;
            }
            if (!agentDraws.ContainsKey(agent))
            {
                agents.Add(agent);
                agent.addToSpace(this);
            }
            agentDraws[agent] = drawNumber;
        }

        /// <summary>
        /// Drops the agent from this space only; the agent's own list of spaces is left to the
        /// caller.
        /// </summary>
        public void forceAgentRemoval(BCSkirmishAgent agent)
        {
            if (agentDraws.Remove(agent))
            {
                agents.Remove(agent);
            }
        }

        /// <summary>
        /// Gives the box around the obstacle circles and the walls; with neither, min stays at
        /// positive and max at negative infinity.
        /// </summary>
        public void prepareForDrawing(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < getObstacleCount(); i++)
            {
                Matrix m = obstacles[i].transform;
                Vector3 center = new Vector3(m.M41, m.M42, m.M43);
                Vector3 extent = new Vector3(obstacles[i].radius, obstacles[i].radius, obstacles[i].radius);
                widen(ref min, ref max, center - extent);
                widen(ref min, ref max, center + extent);
            }
            if (walls != null)
            {
                for (int i = 0; i < walls.Length; i++)
                {
                    widen(ref min, ref max, walls[i].a);
                    widen(ref min, ref max, walls[i].b);
                }
            }
        }

        private static void widen(ref Vector3 min, ref Vector3 max, Vector3 point)
        {
            min.X = Math.Min(min.X, point.X);
            min.Y = Math.Min(min.Y, point.Y);
            min.Z = Math.Min(min.Z, point.Z);
            max.X = Math.Max(max.X, point.X);
            max.Y = Math.Max(max.Y, point.Y);
            max.Z = Math.Max(max.Z, point.Z);
        }

        /// <summary>
        /// Draws the walls, the obstacle outlines and centres, and each agent with its steering
        /// forces scaled down by agentForceModulator.
        /// </summary>
        public void draw(GraphicsDevice device, GameTime time, float agentForceModulator)
        {
            if (walls != null && walls.Length > 0)
            {
                BCDrawUtil.drawLineBatch(toLineBatch(walls), Color.White, device);
            }
            for (int i = 0; i < getObstacleCount(); i++)
            {
                if (obstacles[i].perimeter != null && obstacles[i].perimeter.Length > 0)
                {
                    BCDrawUtil.drawLineBatch(toLineBatch(obstacles[i].perimeter), Color.Orange, device);
                }
                BCDrawUtil.draw2DMark(device, new Vector2(obstacles[i].transform.M41, obstacles[i].transform.M43), Color.Orange);
            }
            for (int i = 0; i < agents.Count; i++)
            {
                BCDrawUtil.draw2DMark(device, agents[i].getPosition2D(), Color.Yellow);
                agents[i].drawSteeringBehaviors(device, agentForceModulator);
            }
        }

        private static Vector3[] toLineBatch(BCPair<Vector3, Vector3>[] segments)
        {
            Vector3[] batch = new Vector3[segments.Length * 2];
            for (int i = 0; i < segments.Length; i++)
            {
                batch[2 * i] = segments[i].a;
                batch[2 * i + 1] = segments[i].b;
            }
            return batch;
        }
    }
}
