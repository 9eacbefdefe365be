/*
 * Exercises the skirmish steering code through xUnit, using a test agent with a fixed speed in a
 * space that holds one round obstacle. One test moves the agent by hand under seek and obstacle
 * avoidance, checks that it stays clear of the rock and reaches its target, and then queries
 * avoidance with the rock behind and ahead. The other test feeds frame numbers to the space and
 * checks that an agent left out of later frames ends with a world count of zero, then walks a
 * search visitor past both agents.
 */
using System;
using Microsoft.Xna.Framework;
using SyveVel.AI.SkirmishSpace;
using SyveVel.AI.SkirmishSpace.ConcreteAgentVisitors;
using SyveVel.AI.SteeringBehaviors;
using SyveVel.AI.SteeringBehaviors.CombinationStrategies;
using SyveVel.Common;
using SyveVel.Util;
using SyveVel.Util.Obstacle;
using Xunit;

namespace SyveVelTests
{
    public class SkirmishSteeringTests
    {
        /// <summary>
        /// A minimal concrete agent: its position lives in the node transform, its speeds come from
        /// public fields, and a max speed penalty has no effect.
        /// </summary>
        class Agent : BCSkirmishAgent
        {
            public float speed = 1, maxSpeed = 1;
            public Agent(Vector3 position) : base(new BCBasicNode(), 0.5f, null, 1, BCWeighted.defaultInstance, 3, BCWeighted.forAuxiliaryForce)
            {
                moveTo(position);
            }
            /// <summary>
            /// Overwrites the node transform with a pure translation, and the tests move the agent
            /// only through this method.
            /// </summary>
            public void moveTo(Vector3 position) { ((BCBasicNode)agentNode).transform = Matrix.CreateTranslation(position); }
            public override float getSpeed() { return speed; }
            public override float getMaxSpeed() { return maxSpeed; }
            public override void setMaxSpeedPenalty(float penalty) { }
        }

        static BCSkirmishSpace spaceWithRock(out BCObstacle rock)
        {
            rock = new BCObstacle();
            // The rock sits at X 10, Z 0.5, half a unit off the straight line from the origin to
            // (20, 0), which is well inside its radius of 2, so a straight path would cross it.
            rock.transform = Matrix.CreateTranslation(10, 0, 0.5f);
            rock.radius = 2;
            return new BCSkirmishSpace("field", new BCObstacle[] { rock }, null, null);
        }

        [Fact]
        public void AgentSteersRoundAnObstacleToItsTarget()
        {
            BCObstacle rock;
            BCSkirmishSpace space = spaceWithRock(out rock);
            Agent agent = new Agent(Vector3.Zero);
            space.updateAgent(1, agent);
            agent.setHeading(Vector3.UnitX);
            agent.manager.addBehavior(new BCBehaviorSeek2D(agent, 1, new Vector2(20, 0)));
            agent.manager.addBehavior(new BCBehaviorAvoidObstacles2D(agent, 3, 1, 6));

            float closest = float.PositiveInfinity;
            // A straight run of 20 units at 0.1 per step takes 200 steps, so the cap of 400 leaves
            // room for a detour and ends the loop if the agent never arrives.
            for (int step = 0; step < 400 && Vector2.Distance(agent.getPosition2D(), new Vector2(20, 0)) > 0.5f; step++)
            {
                // The test moves the agent itself: after each steering pass it steps 0.1 along the
                // current heading, flattened to X and Z.
                agent.calculateSteeringForce();
                Vector3 heading = agent.getHeading();
                agent.moveTo(agent.getPosition() + new Vector3(heading.X, 0, heading.Z) * 0.1f);
                // (10, 0.5) is the rock's X and Z, so this records the nearest approach to its
                // centre.
                closest = Math.Min(closest, Vector2.Distance(agent.getPosition2D(), new Vector2(10, 0.5f)));
            }

            Assert.True(closest > rock.radius, "entered the obstacle: " + closest);
            Assert.True(Vector2.Distance(agent.getPosition2D(), new Vector2(20, 0)) <= 0.5f, "stopped at " + agent.getPosition2D());

            // A rock just behind gives no push; one dead ahead a finite one.
            BCBehaviorAvoidObstacles2D avoid = new BCBehaviorAvoidObstacles2D(agent, 3, 1, 6);
            // This behavior is queried directly rather than through the manager, and the heading
            // is reset because the run above may have turned it.
            agent.setHeading(Vector3.UnitX);
            Vector3 push; bool aux;
            rock.transform = Matrix.CreateTranslation(agent.getPosition() - new Vector3(3, 0, 0));
            avoid.getSteeringForce(out push, out aux);
            Assert.True(push == Vector3.Zero, "pushed by a rock behind: " + push);
            // Only a finite push is required here, not any particular direction.
            rock.transform = Matrix.CreateTranslation(agent.getPosition() + new Vector3(5, 0, 0));
            avoid.getSteeringForce(out push, out aux);
            Assert.False(float.IsNaN(push.X) || float.IsNaN(push.Z), "push " + push);
        }

        [Fact]
        public void SpaceDropsAgentsNotUpdatedForADraw()
        {
            BCObstacle rock;
            BCSkirmishSpace space = spaceWithRock(out rock);
            Agent stays = new Agent(Vector3.Zero), leaves = new Agent(Vector3.One);
            // leaves is updated only in frame 1, while stays is updated in frames 1, 2 and 3.
            space.updateAgent(1, leaves);
            space.updateAgent(1, stays);
            Assert.Equal(1, leaves.world.Count());

            space.updateAgent(2, stays);
            space.updateAgent(3, stays);
            Assert.Equal(0, leaves.world.Count());
            Assert.Equal(1, stays.world.Count());

            // A search goes on past another agent and stops at the one it seeks.
            BCSearchVisitor search = new BCSearchVisitor(stays);
            // Resetting before any visit makes exists start out false for this search.
            search.reset();
            Assert.True(search.visit(leaves));
            Assert.False(search.exists);
            Assert.False(search.visit(stays));
            Assert.True(search.exists);
        }
    }
}
