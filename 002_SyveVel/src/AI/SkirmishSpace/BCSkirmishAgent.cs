using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SyveVel.AI.SteeringBehaviors;
using SyveVel.AI.SteeringBehaviors.CombinationStrategies;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common;
using SyveVel.Util;

namespace SyveVel.AI.SkirmishSpace
{
    /// <summary>
    /// An abstract class that represents a Scirmish agent and manages its world existance, basic information and
    /// steering manager.
    /// </summary>
    public abstract class BCSkirmishAgent
    {
        /// <summary>
        /// Node containing the agent graphical information
        /// </summary>
        public BCNode agentNode;
        /// <summary>
        /// Radius information to calculate collisions
        /// </summary>
        public float agentRadius;

        /// <summary>
        /// Other user-defined data
        /// </summary>
        public Object agentData;

        /// <summary>
        /// <see cref="BCSteeringManager"/> in charge of moving the agent
        /// </summary>
        public BCSteeringManager manager;

        /// <summary>
        /// Unit-length direction of the last steering force, or zero when that force was too small
        /// to normalize. It is not derived from the node transform.
        /// </summary>
        private Vector3 heading;

        /// <summary>
        /// <see cref="BCSkirmishSpace"/> spaces where the agent is standing
        /// </summary>
        public BCPooledLinkedList<BCSkirmishSpace> world = new BCPooledLinkedList<BCSkirmishSpace>(4);

        /// <summary>
        /// Creates a new Agent given its node, radious and data
        /// </summary>
        /// <param name="agentNode">Agent's node</param>
        /// <param name="agentRadius">Agent's radius</param>
        /// <param name="agentData">Agent's data</param>
        public BCSkirmishAgent(BCNode agentNode, float agentRadius, Object agentData,
            float maxDesiredSteeringForce, BCCombinationStrategy combinationStrategyForDesired,
            float maxAuxiliarySteeringForce, BCCombinationStrategy combinationStrategyForAuxiliary)
        {
            this.agentNode = agentNode;
            this.agentRadius = agentRadius;
            this.agentData = agentData;
            // The manager receives this agent as its owner, so the node, radius and data are
            // assigned before it is built.
            this.manager = new BCSteeringManager(maxDesiredSteeringForce, combinationStrategyForDesired,
                    maxAuxiliarySteeringForce, combinationStrategyForAuxiliary, this);
        }

        /// <summary>
        /// Get the speed of the agent
        /// </summary>
        /// <returns>Agent's speed</returns>
        public abstract float getSpeed();
        /// <summary>
        /// Get the maximum speed the agent can reach
        /// </summary>
        /// <returns>Maxium speed</returns>
        public abstract float getMaxSpeed();
        /// <summary>
        /// Set the maximum speed an agent can reach. Useful to punish when obstacles are found
        /// </summary>
        /// <param name="penalty">Penalty to apply</param>
        public abstract void setMaxSpeedPenalty(float penalty);
        /// <summary>
        /// Substract a <see cref="BCSkirmishSpace"/> a space from the agent's location
        /// </summary>
        /// <param name="space">Space to be removed</param>
        public void removeFromSpace(BCSkirmishSpace space)
        {
            // Removes only the first matching node. addToSpace never inserts duplicates, so one
            // match is enough.
            for (LinkedListNode<BCSkirmishSpace> node = world.First(); node != null; node = node.Next)
            {
                if (node.Value == space)
                {
                    world.Remove(node);
                    break;
                }
            }
        }

        /// <summary>
        /// Remove the agent from all spaces in which it is
        /// </summary>
        public void removeFromAllSpaces()
        {
            LinkedListNode<BCSkirmishSpace> next;
            // The next node is read before the current one is removed, because removal detaches it
            // and its Next can no longer be followed.
            for (LinkedListNode<BCSkirmishSpace> node = world.First(); node != null; node = next)
            {
                next = node.Next;
                // The space is told first so both sides drop the link. Afterwards the list is
                // empty.
                node.Value.forceAgentRemoval(this);
                world.Remove(node);
            }
        }

        /// <summary>
        /// Add a <see cref="BCSkirmishSpace"/> a space to the list of belonging spaces (location list)
        /// </summary>
        /// <param name="space">Space to add to the list</param>
        public void addToSpace(BCSkirmishSpace space)
        {
            // Linear scan that keeps the list free of duplicates. Adding a space the agent is
            // already in does nothing.
            for (LinkedListNode<BCSkirmishSpace> node = world.First(); node != null; node = node.Next)
            {
                if (node.Value == space)
                {
                    return;
                }
            }
            world.AddFirst(space);
        }

        /// <summary>
        /// Check if this agent intersects in any space with another agent given as parameter
        /// </summary>
        /// <param name="other">Agent to check intersection with this agent</param>
        /// <returns>True if they are collided, false otherwise</returns>
        public bool intersects(BCSkirmishAgent other)
        {
            // Two agents count as intersecting when they share any space. The radius is not used
            // here, so this is a coarse test that costs O(n*m) over both lists.
            for (LinkedListNode<BCSkirmishSpace> node = this.world.First(); node != null; node = node.Next)
            {
                for (LinkedListNode<BCSkirmishSpace> node2 = other.world.First(); node2 != null; node2 = node2.Next)
                {
                    if (node.Value == node2.Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the agent's bidimensional world position
        /// </summary>
        /// <returns>Agent's bidimensional position</returns>
        public Vector2 getPosition2D()
        {
            Matrix m = agentNode.getTransform();
            // The translation row of the transform is projected onto the XZ plane: X becomes X and
            // Z becomes Y. Height (M42) is dropped.
            return new Vector2(m.M41, m.M43);
        }

        /// <summary>
        /// Get the agent's 3 dimensional world position
        /// </summary>
        /// <returns>Agent's 3 dimensional position</returns>
        public Vector3 getPosition()
        {
            Matrix m = agentNode.getTransform();
            return new Vector3(m.M41, m.M42, m.M43);
        }

        /// <summary>
        /// Gets the agent along plane orientation understood as a 2 dimensional vector
        /// </summary>
        /// <returns>2 dimensional vector representing the orientation</returns>
        public Vector2 getHeading2D()
        {
            // Same XZ projection as getPosition2D. A normalized 3D heading with a nonzero Y gives
            // a 2D vector shorter than 1.
            return new Vector2(heading.X, heading.Z);
        }

        /// <summary>
        /// Gets the agent along plane orientation understood as a 3 dimensional vector
        /// </summary>
        /// <returns>3 dimensional vector representing the orientation</returns>
        public Vector3 getHeading()
        {
            return heading;
        }

        /// <summary>
        /// Sets the agent's plane orientation by setting a new value to its heading vector
        /// </summary>
        /// <param name="heading">New 3D orientation vector</param>
        public void setHeading(Vector3 heading)
        {
            this.heading = heading;
        }

        /// <summary>
        /// Calculates the steering force with the manager and updates the agent's heading with its direction
        /// </summary>
        /// <returns>Used steering force</returns>
        public Vector3 calculateSteeringForce()
        {
            Vector3 force = manager.calculateSteeringForce();
            // The heading follows the raw force direction every call, so a near-zero force leaves
            // the agent with no heading at all.
            heading = force;
            if (heading.LengthSquared() > BCMathUtil.EPSILON)
            {
                heading.Normalize();
            }
            else
            {
                // Forces below EPSILON are not normalized, because that would divide by almost
                // zero. A zero heading makes every local/world conversion return zero.
                heading = Vector3.Zero;
            }
            return force;
        }

        /// <summary>
        /// Converts a vector given on world space to an agent's local space. Such vector must be 2D
        /// </summary>
        /// <param name="vector">World space vector to convert</param>
        /// <returns>2D vector on agent's local space</returns>
        public Vector2 vectorToLocalSpace2D(Vector2 vector)
        {            
            Vector2 newVec = Vector2.Zero;
            Vector2 agentHeading = getHeading2D();

            // Rotates by the inverse of the heading: X is the component along the heading, Y the
            // component to its left. With heading (0,1), world (1,0) maps to local (0,-1).
            newVec.X = (vector.X * agentHeading.X) + (vector.Y * agentHeading.Y);
            newVec.Y = (vector.X * -agentHeading.Y) + (vector.Y * agentHeading.X);

            return newVec;
        }

        /// <summary>
        /// Converts a point given in world space to an agent's local space. Such point must be 2D
        /// </summary>
        /// <param name="point">World space point to convert</param>
        /// <returns>2D point on agent's local space</returns>
        public Vector2 pointToLocalSpace2D(Vector2 point)
        {
            point -= getPosition2D();
            return vectorToLocalSpace2D(point);
        }

        /// <summary>
        /// Converts a vector given on agent's local space to world space. Such vector must be 2D
        /// </summary>
        /// <param name="vector">Local space vector to convert</param>
        /// <returns>World space 2D vector</returns>
        public Vector2 vectorToWorldSpace2D(Vector2 vector)
        {
            Vector2 newVec = Vector2.Zero;
            Vector2 agentHeading = getHeading2D();

            // Inverse of vectorToLocalSpace2D, rotating by the heading. With heading (0,1), local
            // (0,-1) maps back to world (1,0).
            newVec.X = (vector.X * agentHeading.X) - (vector.Y * agentHeading.Y);
            newVec.Y = (vector.X * agentHeading.Y) + (vector.Y * agentHeading.X);

            return newVec;
        }

        /// <summary>
        /// Converts a point given on agent's local space to world space. Such point must be 2D
        /// </summary>
        /// <param name="point">Local space point to convert</param>
        /// <returns>World space 2D point</returns>
        public Vector2 pointToWorldSpace2D(Vector2 point)
        {
            // Rotation comes first, then translation. This is the reverse of pointToLocalSpace2D.
            return vectorToWorldSpace2D(point) + getPosition2D();
        }

        /// <summary>
        /// Lets the appropriate <see cref="BCSteeringBehavior"/>s in charge of drawing the agent's forces draw them
        /// </summary>
        /// <param name="device">Graphics device to receive draw calls</param>
        /// <param name="forceModulator">Modulator to escale forces</param>
        public void drawSteeringBehaviors(GraphicsDevice device, float forceModulator)
        {
            if (manager != null)
            {
                manager.drawForces(device, forceModulator);
            }
        }
    }
}
