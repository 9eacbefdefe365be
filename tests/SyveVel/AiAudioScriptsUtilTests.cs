/*
 * Tests the engine's AI, audio, script, file-system, logging, math and debug-drawing pieces one
 * feature per test, checking each against hand-worked numbers. Small subclasses and helpers
 * (logging states, counting goals, a movable agent, a square obstacle) supply the inputs. Two time
 * helpers build GameTime values: `at` gives an absolute moment and `frame` gives a per-frame
 * delta. Assets come from the test assembly's own Data folder through `content`. Tests that touch
 * shared singletons, such as the global matrix store or the "sound-effect" volume group, restore
 * them in finally blocks so later tests see the usual state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using SyveVel.Effects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.AI.FSM;
using SyveVel.AI.FuzzyLogic;
using SyveVel.AI.FuzzyLogic.Defuzzification;
using SyveVel.AI.FuzzyLogic.FuzzySets;
using SyveVel.AI.Goal;
using SyveVel.AI.SkirmishSpace;
using SyveVel.AI.SteeringBehaviors;
using SyveVel.AI.SteeringBehaviors.CombinationStrategies;
using SyveVel.Audio;
using SyveVel.Behavior.Procedural;
using SyveVel.Common;
using SyveVel.Common.Bounding;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Debug;
using SyveVel.Script;
using SyveVel.Util;
using SyveVel.Util.Complexity;
using SyveVel.Util.FileSystem;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util.GlobalInfo.Content;
using SyveVel.Util.Obstacle;
using SyveVel.Util.Profiling;
using SyveVel.Util.Sort.List;
using SyveVel.Util.Sort.Octree;
using SyveVel.Util.Sort.Octree.Intersection;
using Tests;
using Xunit;

namespace SyveVelTests
{
    /// <summary>
    /// Each AI piece is driven by hand: states and goals append their names to a shared list, so
    /// call order can be asserted as a sequence.
    /// </summary>
    public class AiTests
    {
        /// <summary>
        /// Total real and game time both equal the given seconds and elapsed time is zero, so the
        /// result marks an absolute moment; the dispatcher compares these totals against due times.
        /// </summary>
        static GameTime at(double seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            return new GameTime(t, TimeSpan.Zero, t, TimeSpan.Zero);
        }

        // ---- state machine ----
        class Logged : BCState<List<string>>
        {
            /// <summary>
            /// `handles` lists the message types this state accepts; any other type is refused.
            /// </summary>
            string name; int[] handles;
            public Logged(string name, params int[] handles) { this.name = name; this.handles = handles; }
            public override void enter(List<string> log) { log.Add(name + ".enter"); }
            public override void execute(List<string> log, GameTime time) { log.Add(name + ".exec"); }
            public override void exit(List<string> log) { log.Add(name + ".exit"); }
            public override bool onMessage(List<string> log, GameTime time, BCTelegram telegram)
            {
                // Refusing with false lets the machine offer the telegram to another state; the
                // type-2 message reaching only the global state depends on this.
                if (Array.IndexOf(handles, telegram.messageType) < 0) return false;
                log.Add(name + ".msg" + telegram.messageType);
                return true;
            }
        }

        /// <summary>
        /// Accepts types 1 and 2 but logs nothing on enter and exit, so only its `G.exec` and
        /// `G.msg` entries show in the log.
        /// </summary>
        class Global : Logged
        {
            public Global() : base("G", 1, 2) { }
            public override void enter(List<string> log) { }
            public override void exit(List<string> log) { }
        }

        [Fact]
        public void StateMachineChangesRevertsAndDeliversMessagesOnTime()
        {
            List<string> log = new List<string>();
            BCStateMachine<List<string>> machine = new BCStateMachine<List<string>>(log);
            // A accepts type 1 only and B accepts nothing, so every message B would get must fall
            // to the global state.
            BCState<List<string>> a = new Logged("A", 1), b = new Logged("B");
            machine.setGlobalState(new Global());
            // The expected log has no `A.enter`: setting the first state does not run its enter.
            machine.setCurrentState(a);
            // One update logs `G.exec` before `A.exec`, so the global state executes ahead of the
            // current one.
            machine.update(at(0));
            // Changing state exits the old state before entering the new one (`A.exit`,
            // `B.enter`), and the machine keeps A as the previous state for the revert below.
            machine.changeState(b);
            machine.update(at(0));
            // Reverting runs the same exit/enter pair in the other direction (`B.exit`, `A.enter`)
            // and leaves A current.
            machine.revertToPreviousState();
            Assert.True(machine.isInState(a));
            Assert.Equal(new[] { "G.exec", "A.exec", "A.exit", "B.enter", "G.exec", "B.exec", "B.exit", "A.enter" }, log);

            log.Clear();
            // The lambda maps receiver id 1 to the machine and every other id to null, which is
            // how a message to an unknown receiver gets dropped. The arguments read as delay,
            // sender, receiver, message type, extra data and send time.
            BCMessageDispatcher<List<string>> dispatcher = new BCMessageDispatcher<List<string>>(id => id == 1 ? machine : null);
            // The global state also accepts type 1, yet only `A.msg1` is logged, so once the
            // current state accepts, the global state is not asked.
            dispatcher.dispatchMessage(0, 0, 1, 1, null, at(0));  // current state takes it
            dispatcher.dispatchMessage(0, 0, 1, 2, null, at(0));  // only the global state does
            dispatcher.dispatchMessage(0, 0, 9, 1, null, at(0));  // nobody: dropped
            // The last three messages are delayed 2, 0.5 and 1 s from time 0, so they fall due at
            // 2, 0.5 and 1; none is delivered while sending, as the next assertion shows.
            dispatcher.dispatchMessage(2, 0, 1, 2, null, at(0));
            dispatcher.dispatchMessage(0.5, 0, 1, 1, null, at(0));
            dispatcher.dispatchMessage(1, 0, 9, 1, null, at(0));
            Assert.Equal(new[] { "A.msg1", "G.msg2" }, log);
            // Each check time straddles a due time. At 0.49 nothing is due. At 0.51 the 0.5 s
            // message arrives. At 1.99 the message for id 9 is due but has no receiver, so nothing
            // is logged. At 2.01 the type-2 message reaches the global state. At 3 everything has
            // already gone, so nothing is delivered twice.
            double[] times = { 0.49, 0.51, 1.99, 2.01, 3 };
            string[] expected = { "", "A.msg1", "", "G.msg2", "" };
            for (int i = 0; i < times.Length; i++)
            {
                log.Clear();
                dispatcher.dispatchDelayedMessages(at(times[i]));
                Assert.Equal(expected[i], string.Join(",", log));
            }

            // two receivers, one delay, one frame: both arrive once due, in the order sent, after one due earlier
            log.Clear();
            BCStateMachine<List<string>> other = new BCStateMachine<List<string>>(log);
            other.setCurrentState(new Logged("C", 1));
            dispatcher = new BCMessageDispatcher<List<string>>(id => id == 1 ? machine : id == 2 ? other : null);
            // Sent at time 1: C's and A's type-1 messages fall due at 1.5, and the type-2 message
            // falls due at 1.2.
            dispatcher.dispatchMessage(0.5, 0, 2, 1, null, at(1));
            dispatcher.dispatchMessage(0.5, 0, 1, 1, null, at(1));
            dispatcher.dispatchMessage(0.2, 0, 1, 2, null, at(1));
            dispatcher.dispatchDelayedMessages(at(2));
            // A second dispatch at a later time logs nothing new, so each message left the queue
            // when it was delivered.
            dispatcher.dispatchDelayedMessages(at(3));
            // All three are due by time 2. The 1.2 message comes first, then the two 1.5 messages
            // in the order they were sent (C before A).
            Assert.Equal(new[] { "G.msg2", "C.msg1", "A.msg1" }, log);
        }

        // ---- goals ----
        class Steps : BCGoal
        {
            /// <summary>
            /// `left` counts the process calls still needed; `fails` picks FAILED instead of
            /// COMPLETED as the status once it reaches zero.
            /// </summary>
            string name; int left; bool fails; List<string> log;
            public Steps(string name, int steps, bool fails, List<string> log) { this.name = name; left = steps; this.fails = fails; this.log = log; }
            public override void reset(GameTime time) { }
            public override void activate(GameTime time) { status = BCGoalStatus.ACTIVE; }
            public override int process(GameTime time)
            {
                activateIfInactive(time);
                log.Add(name);
                // The status is set on the call that brings `left` to zero, so a two-step goal
                // reports ACTIVE once and then finishes.
                if (--left == 0) status = fails ? BCGoalStatus.FAILED : BCGoalStatus.COMPLETED;
                return status;
            }
            public override void terminate(GameTime time) { }
            public override bool handleMessage(GameTime time, BCTelegram telegram) { return false; }
        }

        class Plan : BCGoalComposite
        {
            /// <summary>
            /// A base goal with a null owner; these tests never touch the owner.
            /// </summary>
            public Plan() : base(null) { }
            public override void reset(GameTime time) { }
            public override void activate(GameTime time) { status = BCGoalStatus.ACTIVE; }
            public override int process(GameTime time)
            {
                activateIfInactive(time);
                // The composite's status is whatever processing its subgoal list returns, so the
                // plan finishes or fails through its subgoals alone.
                status = processAllSubgoals(time);
                return status;
            }
            public override void terminate(GameTime time) { removeAllSubgoals(time); }
        }

        /// <summary>
        /// Subgoals are added at the bottom in argument order, so the first one given runs first.
        /// The plan is then processed once per simulated second, up to ten times, until it reports
        /// a status other than ACTIVE. The expected lists imply ACTIVE is 0.
        /// </summary>
        static List<int> run(Plan plan, List<string> log, params BCGoal[] subgoals)
        {
            foreach (BCGoal g in subgoals) plan.addSubgoalBottom(g, at(0));
            List<int> statuses = new List<int>();
            for (int i = 0; i < 10 && (statuses.Count == 0 || statuses[statuses.Count - 1] == BCGoalStatus.ACTIVE); i++)
                statuses.Add(plan.process(at(i)));
            return statuses;
        }

        [Fact]
        public void CompositeGoalRunsSubgoalsInOrderAndFailsWithOne()
        {
            List<string> log = new List<string>();
            // One subgoal runs per frame: a twice, then b, then c. The plan stays ACTIVE (0) while
            // subgoals remain and reports 2 only on the frame c completes.
            Assert.Equal(new[] { 0, 0, 0, 2 }, run(new Plan(), log, new Steps("a", 2, false, log), new Steps("b", 1, false, log), new Steps("c", 1, false, log)));
            Assert.Equal("a,a,b,c", string.Join(",", log));

            log.Clear();
            // f fails on the third frame and the plan reports 3 at once; c never runs, as the log
            // `a,a,f` shows.
            Assert.Equal(new[] { 0, 0, 3 }, run(new Plan(), log, new Steps("a", 2, false, log), new Steps("f", 1, true, log), new Steps("c", 1, false, log)));
            Assert.Equal("a,a,f", string.Join(",", log));
        }

        // ---- fuzzy ----
        class Crisp : BCFuzzyVariable
        {
            /// <summary>
            /// Public field so the test can set the crisp input directly before fuzzifying.
            /// </summary>
            public float value;
            public Crisp(string name) : base(name) { }
            public override float getValue() { return value; }
        }

        [Fact]
        public void FuzzyHedgesAndMaximaDefuzzifiers()
        {
            BCFuzzyModule module = new BCFuzzyModule();
            Crisp health = new Crisp("health"), act = new Crisp("act");
            health.addSet("low", BCFuzzySetBuilder.createLeftShoulderSet(new Vector2(0, 1), 30, 60));
            act.addSet("hold", BCFuzzySetBuilder.createTriangularSet(0, new Vector2(25, 1), 50));
            act.addSet("run", BCFuzzySetBuilder.createTriangularSet(50, new Vector2(75, 1), 100));
            module.addVariable(health);
            module.addVariable(act);
            // VERY and FAIRLY are hedges on the same antecedent. Per the expected values, VERY
            // squares the membership and FAIRLY takes its square root.
            module.addRule("(VERY (SET health low)) THEN act hold");
            module.addRule("(FAIRLY (SET health low)) THEN act run");

            // 0.5 becomes 0.5² = 0.25 for hold and √0.5 ≈ 0.707 for run.
            health.value = 45;  // low: 0.5
            module.fuzzify();
            module.evaluate("act");
            float hold = act.getDOM("hold"), run = act.getDOM("run");
            Assert.Equal(0.25f, hold, 5);
            Assert.Equal((float)Math.Sqrt(0.5), run, 5);
            // The average of maxima weights each set's peak (25 and 75) by its degree: (25·0.25 +
            // 75·0.707) / 0.957 ≈ 61.9.
            Assert.Equal((25 * hold + 75 * run) / (hold + run), module.deFuzzify("act", BCAverageOfMaximaDefuzzification.instance), 3);
            // The mean of maximum returns only the peak of the higher-rated set, run's 75.
            Assert.Equal(75f, module.deFuzzify("act", BCMeanOfMaximumDefuzzification.instance), 3);
        }

        // ---- steering ----
        class Agent : BCSkirmishAgent
        {
            /// <summary>
            /// Constant speeds of 1 keep the predicted positions in the evade case simple.
            /// </summary>
            public float speed = 1, maxSpeed = 1;
            public Agent(float x, float z, BCCombinationStrategy strategy, float cap)
                : base(new BCBasicNode(), 0.5f, null, cap, strategy, 3, BCWeighted.forAuxiliaryForce)
            {
                // The agent's position comes only from its node's translation, so tests place
                // agents with `moveTo`.
                moveTo(new Vector3(x, 0, z));
            }
            public void moveTo(Vector3 position) { ((BCBasicNode)agentNode).transform = Matrix.CreateTranslation(position); }
            public override float getSpeed() { return speed; }
            public override float getMaxSpeed() { return maxSpeed; }
            public override void setMaxSpeedPenalty(float penalty) { }
            /// <summary>
            /// Steering is calculated first; the node then moves `length` along the heading
            /// reported afterwards, one simulation step per call.
            /// </summary>
            public void step(float length)
            {
                calculateSteeringForce();
                moveTo(getPosition() + getHeading() * length);
            }
        }

        static Vector3 force(BCSteeringBehavior behavior)
        {
            // The auxiliary flag is dropped; only the wall test asserts it.
            Vector3 f; bool aux;
            behavior.getSteeringForce(out f, out aux);
            return f;
        }

        static void near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void SingleBehavioursWeightsAndRemoval()
        {
            Agent agent = new Agent(0, 0, BCWeighted.defaultInstance, 10);
            // The target is 2 away. The expected 0.5 along +X, against 1 for the target 9 away,
            // shows arrival scaling the force down near the target.
            near(new Vector3(0.5f, 0, 0), force(new BCBehaviorArrive2D(agent, 1, new Vector2(2, 0), 4)));
            // A 2D target (x, y) steers in the 3D x–z plane: (0, 9) gives a force along +Z.
            near(new Vector3(0, 0, 1), force(new BCBehaviorArrive2D(agent, 1, new Vector2(0, 9), 4)));
            // Fleeing from (3, 4), at distance 5, gives the unit vector away from it: (-0.6,
            // -0.8).
            near(new Vector3(-0.6f, 0, -0.8f), force(new BCBehaviorFlee2D(agent, 1, new Vector2(3, 4))));

            Agent pursuer = new Agent(0, 0, BCWeighted.defaultInstance, 10);
            pursuer.setHeading(Vector3.UnitX);
            agent.moveTo(new Vector3(4, 0, 3));
            // the pursuer is expected at (5, 0) after covering the distance 5 at its speed
            near(new Vector3(-1, 0, 3) * (2 / (float)Math.Sqrt(10)), force(new BCBehaviorEvade2D(agent, 2, pursuer)));

            Vector3 wander = force(new BCBehaviorWander2D(agent, 2, 1, 0.1f, 0.2f, 0.5f));
            // Wander keeps full magnitude 2 and stays flat on the ground plane.
            Assert.Equal(2, wander.Length(), 4);
            Assert.Equal(0, wander.Y);

            BCBehaviorFlee2D flee = new BCBehaviorFlee2D(agent, 1, new Vector2(4, 0));
            flee.behaviorWeight = 3;
            Vector3 weighted; bool aux;
            flee.getWeightedSteeringForce(out weighted, out aux);
            // The agent at (4, 3) flees the point (4, 0) along +Z, and the weighted force
            // multiplies by the behaviour weight of 3.
            near(new Vector3(0, 0, 3), weighted);

            BCBehaviorSeek2D seek = new BCBehaviorSeek2D(agent, 1, new Vector2(8, 3));
            agent.manager.addBehavior(seek);
            agent.manager.addBehavior(flee);
            // Seek towards (8, 3) from (4, 3) points along +X and flee points along +Z, so the
            // manager's sum is (1, 0, 1).
            near(new Vector3(1, 0, 1), agent.manager.calculateSteeringForce());
            // Removal goes through the behaviour itself; afterwards only flee's (0, 0, 1) is left.
            seek.removeFromManager();
            near(new Vector3(0, 0, 1), agent.manager.calculateSteeringForce());
        }

        [Fact]
        public void PrioritizedCombinationStopsAtTheCap()
        {
            // Prioritized combination with a cap of 1.5.
            Agent agent = new Agent(0, 0, BCPrioritizedWeighted.defaultInstance, 1.5f);
            agent.manager.addBehavior(new BCBehaviorSeek2D(agent, 1, new Vector2(10, 0)));
            agent.manager.addBehavior(new BCBehaviorSeek2D(agent, 1, new Vector2(5, 0)));
            agent.manager.addBehavior(new BCBehaviorSeek2D(agent, 1, new Vector2(0, 10)));
            // The first seek adds 1 along +X and the second adds only the 0.5 left under the cap.
            // The third, along +Z, never contributes.
            near(new Vector3(1.5f, 0, 0), agent.calculateSteeringForce());
        }

        [Fact]
        public void AgentFollowsPathWaypointsInOrder()
        {
            Agent agent = new Agent(0, 0, BCWeighted.defaultInstance, 10);
            BCPooledLinkedList<BCPair<Vector2, Vector2>> path = new BCPooledLinkedList<BCPair<Vector2, Vector2>>();
            // Three segments: (0,0)→(4,0)→(4,4)→(0,4), 12 units in all, so 0.1 steps need at least
            // 120 of the 300 allowed.
            Vector2[] points = { Vector2.Zero, new Vector2(4, 0), new Vector2(4, 4), new Vector2(0, 4) };
            for (int i = 1; i < points.Length; i++)
                path.AddLast(new BCPair<Vector2, Vector2>(points[i - 1], points[i]));
            agent.manager.addBehavior(new BCBehaviorFollowPath2D(agent, 1, path));

            List<Vector2> used = new List<Vector2>();
            for (int step = 0; step < 300 && path.Count() > 0; step++)
            {
                // The end point of the front segment is recorded each time it changes, giving the
                // order in which the behaviour consumes segments.
                if (used.Count == 0 || used[used.Count - 1] != path.First().Value.b)
                    used.Add(path.First().Value.b);
                agent.step(0.1f);
            }
            Assert.Equal(new[] { points[1], points[2], points[3] }, used);
            Assert.Equal(0, path.Count());
            // The tolerance of 1.5 allows the agent to overshoot or stop short once the last
            // segment is consumed.
            Assert.True(Vector2.Distance(agent.getPosition2D(), points[3]) < 1.5f, "stopped at " + agent.getPosition2D());
        }

        [Fact]
        public void WallWhiskersPushAlongTheWallNormal()
        {
            Agent agent = new Agent(0, 0, BCWeighted.defaultInstance, 10);
            // A single wall along x = 3, from z = -5 to 5, whose normal -X faces the agent at the
            // origin.
            BCSkirmishSpace space = new BCSkirmishSpace("room", null,
                new[] { new BCPair<Vector3, Vector3>(new Vector3(3, 0, -5), new Vector3(3, 0, 5)) }, new[] { -Vector3.UnitX });
            // Registering the agent with the space is what gives the whisker behaviour walls to
            // test against.
            space.updateAgent(1, agent);
            agent.setHeading(Vector3.UnitX);
            BCBehaviorAvoidWalls2D walls = new BCBehaviorAvoidWalls2D(agent, 1, 5);
            Vector3 f; bool aux;
            // forward whisker is 2 into the wall, over a useful length of 5 - 2 * 0.5
            walls.getSteeringForce(out f, out aux);
            Assert.True(aux);
            // The 2 units of penetration over the useful length of 4 give 0.5 along the wall
            // normal -X. The auxiliary flag is set when a wall is hit.
            near(new Vector3(-0.5f, 0, 0), f);
            agent.setHeading(-Vector3.UnitX);
            // Heading away from the wall, no whisker reaches it and the force is zero.
            near(Vector3.Zero, force(walls));
        }

        static BCObstacle box()
        {
            BCObstacle box = new BCObstacle();
            box.transform = Matrix.CreateTranslation(10, 0, 0);
            // 2.9 is just over the square's half-diagonal 2√2 ≈ 2.83, so the radius encloses every
            // corner.
            box.radius = 2.9f;
            Vector3[] c = { new Vector3(8, 0, 2), new Vector3(12, 0, 2), new Vector3(12, 0, -2), new Vector3(8, 0, -2) };
            box.perimeter = new BCPair<Vector3, Vector3>[4];
            for (int i = 0; i < 4; i++)
                box.perimeter[i] = new BCPair<Vector3, Vector3>(c[i], c[(i + 1) % 4]);
            box.aimingSpots = new[] { new Vector3(10, 0, 0) };
            return box;
        }

        // How far the agent's centre got inside the box (negative: outside)
        static float depth(Agent agent)
        {
            Vector2 p = agent.getPosition2D();
            // The smallest distance to the four sides of the square spanning x 8–12 and z -2..2.
            // It is positive only when all four are positive, that is, inside. The 2D position's Y
            // is world Z.
            return Math.Min(Math.Min(12 - p.X, p.X - 8), Math.Min(2 - p.Y, p.Y + 2));
        }

        [Fact]
        public void AgentsHideAndCoverBehindABoxWithoutCuttingIntoIt()
        {
            // The seeker sits south of the box at (0, -9) and is shared by all three runs.
            Agent seeker = new Agent(0, -9, BCWeighted.defaultInstance, 10);
            foreach (bool hide in new[] { true, false })
            {
                Agent agent = new Agent(10.2f, 8, BCWeighted.defaultInstance, 10);
                BCSteeringBehavior behavior = hide
                    ? (BCSteeringBehavior)new BCBehaviorHide2D(agent, 1, box(), 0, seeker, 2, 1, 1)
                    : new BCBehaviorCover2D(agent, 1, box(), seeker, 2, 1, 1);
                agent.manager.addBehavior(behavior);
                float deepest = float.NegativeInfinity;
                // 400 steps of 0.05 move the agent at most 20 units. Penetration is tracked on
                // every step, so passing through the box and leaving it still fails.
                for (int step = 0; step < 400; step++)
                {
                    agent.step(0.05f);
                    deepest = Math.Max(deepest, depth(agent));
                }
                Assert.True(deepest <= 0, (hide ? "hiding" : "covering") + " agent cut " + deepest + " into the box");
                // Hiding and covering both settle near (12, 1.8), beside the box's +x side and
                // away from the seeker.
                Assert.True(Vector2.Distance(new Vector2(12, 1.8f), agent.getPosition2D()) < 0.7f, "stopped at " + agent.getPosition2D());
            }

            // Shooting, the agent aims from the box's corner nearest to it, where the seeker's line passes the box.
            Agent shooter = new Agent(10.2f, 8, BCWeighted.defaultInstance, 10);
            BCBehaviorCover2D cover = new BCBehaviorCover2D(shooter, 1, box(), seeker, 2, 1, 1);
            cover.shooting = true;
            shooter.manager.addBehavior(cover);
            float shooterDeepest = float.NegativeInfinity;
            for (int step = 0; step < 400; step++)
            {
                shooter.step(0.05f);
                shooterDeepest = Math.Max(shooterDeepest, depth(shooter));
            }
            Assert.True(shooterDeepest <= 0, "shooting agent cut " + shooterDeepest + " into the box");
            // With `shooting` set, the end point moves to the box corner (8, 2), still outside the
            // box.
            Assert.True(Vector2.Distance(new Vector2(8, 2), shooter.getPosition2D()) < 0.7f, "aims from " + shooter.getPosition2D());
        }
    }
}

namespace SyveVelTests
{
    public class AudioScriptsUtilTests
    {
        /// <summary>
        /// A path relative to the content root that `content` sets.
        /// </summary>
        const string data = "Data/AudioScriptsUtil/";

        class Log : BCContextLogger
        {
            /// <summary>
            /// Collects every logged line so tests can assert on exact text.
            /// </summary>
            public List<string> lines = new List<string>();
            public void logMessage(string message) { lines.Add(message); }
        }

        /// <summary>
        /// Reads the test's own Data folder whichever program folder another test pointed the base directory at.
        /// </summary>
        static ContentManager content(IServiceProvider services)
        {
            // Rooting at the assembly's folder keeps paths like `Data/...` valid even after
            // another test switched the program folder.
            return new ContentManager(services, Path.GetDirectoryName(typeof(AudioScriptsUtilTests).Assembly.Location));
        }

        static GameTime frame(double seconds)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            // Only elapsed time is set and the totals are zero, so this is a per-frame delta for
            // code that accumulates time, unlike `at` in the AI tests.
            return new GameTime(TimeSpan.Zero, elapsed, TimeSpan.Zero, elapsed);
        }

        /// <summary>
        /// A started game's null device; when asked, with the effect registry of OSD's Content and the test's effect store.
        /// </summary>
        static GraphicsDevice device(bool effects)
        {
            Microsoft.Xna.Framework.Game game = new Microsoft.Xna.Framework.Game();
            // The manager attaches itself to the game. The single Tick then starts the game, so
            // GraphicsDevice exists afterwards.
            new GraphicsDeviceManager(game);
            game.Tick();
            if (effects)
            {
                // The program folder has to point at OSD before initialization, so game.Content
                // finds OSD's effect registry. The test's own effect store then replaces the one
                // in global info.
                ProgramFolder.use("OSD");
                BCInitializationManager.initialize(game.Content);
                BCGlobalInfo.instance.effectStore = content(game.Services).Load<BCEffectStore>(data + "effectStore");
            }
            return game.GraphicsDevice;
        }

        static string present(GraphicsDevice device)
        {
            TextWriter console = Console.Out;
            StringWriter text = new StringWriter();
            // Console output is captured only around the flush and Present calls, so the returned
            // text holds exactly what the logger drew for that frame.
            Console.SetOut(text);
            try
            {
                BCLogger.instance.flush();
                device.Present();
            }
            finally
            {
                // Restored in finally so a throwing Present cannot leave later tests writing into
                // this buffer.
                Console.SetOut(console);
            }
            return text.ToString();
        }

        static string show(Vector3 v)
        {
            // Full-precision components in a fixed form, for readable failure messages.
            return "(" + v.X + ", " + v.Y + ", " + v.Z + ")";
        }

        static void near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + show(expected) + ", was " + show(actual));
        }

        [Fact]
        public void SoundsFromAPropertyScriptKeepTheirSettingsGroupAndThrottle()
        {
            BCFileSystem.instance.setContentManager(content(new GameServiceContainer()));
            BCFileSystem.instance.addFinalizer(typeof(SoundEffect).FullName, BCSoundEffectFinalizer.instance);
            BCFileSystem.instance.loadDirectory(data + "sounds");
            BCPropertyScript script = new BCPropertyScript(data + "sounds/soundScript");
            // The group scales every "sound-effect" volume by 0.5 until the finally block resets
            // it to 1 for other tests.
            BCSoundFactory.addVolumeGroup("sound-effect", new BCConstantVolumeGroup(0.5f));
            try
            {
                BCSound shot = BCSoundFactory.createSound("shot", script);
                // The script's volume of 0.8 times the group's 0.5 gives 0.4.
                Assert.Equal(0.8f * 0.5f, shot.getVolume());
                Assert.Equal(0.5f, shot.getPitch());
                Assert.Equal(-0.25f, shot.getPan());

                // Plays wait 0.5 s between them and two instances of the 2 s sound overlap at most.
                bool[] played = new bool[5];
                for (int i = 0; i < played.Length; i++)
                {
                    // Each call passes 0.3 s. The third call is 0.6 s after the first play and
                    // clears the 0.5 s gap. The fifth is also 0.6 s after the third, but two
                    // instances of the 2 s sound are still running, so it is refused.
                    played[i] = shot.play(frame(0.3));
                }
                Assert.Equal(new[] { true, false, true, false, false }, played);

                BCSound hum = BCSoundFactory.createSound("hum", script);
                Assert.True(hum.isLooping());
                // A looping sound can be started twice in a row, with no 0.5 s gap.
                Assert.True(hum.play(frame(0.01)) && hum.play(frame(0.01)));
                // Clearing the loops frees their slots for new ones.
                for (int i = 0; i < 30; i++)
                    BCSoundFactory.createSound("hum", script);
                // The 30 extra loops are meant to use up the slots. Clearing loaded effects must
                // free them, or the next assertion fails.
                SyveVel.Audio.SoundEffectImpl.BCSound_SE.clearLoadedEffects();
                Assert.True(BCSoundFactory.createSound("hum", script).play(frame(0.01)), "new loop after clearing did not play");
            }
            finally
            {
                BCSoundFactory.addVolumeGroup("sound-effect", new BCConstantVolumeGroup(1f));
            }

            SoundEffect sound = BCFileSystem.instance.Load<SoundEffect>(data + "sounds/shot");
            // Unloading by directory prefix disposes assets loaded from it, including a sound
            // fetched after the directory load.
            BCFileSystem.instance.unload(data + "sounds/");
            Assert.True(sound.IsDisposed);
        }

        [Fact]
        public void FileSystemDirectoriesAnswerByTypeAndNameAndMissingFilesThrow()
        {
            BCFileSystem.instance.setContentManager(content(new GameServiceContainer()));
            BCFileSystem.instance.loadDirectory(data + "files");
            Assert.True(BCFileSystem.instance.Exists<Texture2D>(data + "files/panel"));
            Assert.False(BCFileSystem.instance.Exists<SoundEffect>(data + "files/panel"));
            // Exists checks the type as well as the name: click is in the folder but is not a
            // texture.
            Assert.False(BCFileSystem.instance.Exists<Texture2D>(data + "files/click"));
            Assert.Equal(64, BCFileSystem.instance.Load<Texture2D>(data + "files/panel").Width);
            Assert.Equal("Files", BCFileSystem.instance.Load<Dictionary<string, string>>(data + "files/settings")["title"]);

            // A name the directory does not list is read from its file.
            Assert.Equal(TimeSpan.FromSeconds(1.5), BCFileSystem.instance.Load<SoundEffect>(data + "files/click").Duration);
            // A name neither listed nor present as a file throws the content pipeline's
            // ContentLoadException.
            Assert.Throws<ContentLoadException>(() => BCFileSystem.instance.Load<Texture2D>(data + "files/missing"));
        }

        [Fact]
        public void CompositeScriptAnswersFromTheFirstLayerHoldingTheKey()
        {
            ContentManager manager = content(new GameServiceContainer());
            // The top layer is asked first and the base layer only for keys the top one lacks.
            BCCompositeScript script = new BCCompositeScript(new BCPropertyScript(manager, data + "topLayer"), new BCPropertyScript(manager, data + "baseLayer"));
            Assert.Equal(3f, script.getFloat("speed"));
            Assert.Equal("top", script.getString("name"));
            Assert.Equal(new Vector3(2, 4, 8), script.getVector3("size"));
            Assert.False(script.hasKey("colour"));
            // A key in neither layer makes getFloat return NaN instead of throwing.
            Assert.True(float.IsNaN(script.getFloat("colour")));
        }

        [Fact]
        public void LoggerShowsEntriesCountersAndNestedProfiledTasks()
        {
            GraphicsDevice graphics = device(false);
            BCLogger log = BCLogger.instance;
            log.init(graphics, null, content(new GameServiceContainer()).Load<SpriteFont>(data + "font"));
            // A warning printed with printlnf stays on screen across frames, while the error
            // printed with printlnd shows for one frame, as the second present call checks.
            log.warning.printlnf("disk almost full");
            log.error.printlnd("missed frame");

            log.toggleCounter("test-update");
            Thread.Sleep(20);
            // Two toggles bracket the 20 ms sleep. The regex below takes two numbers from the
            // counter line and needs them equal and at least 20.
            log.toggleCounter("test-update");
            log.printCounters();

            BCProfiler profiler = BCProfiler.instance;
            profiler.startTask(true, "test-frame");
            profiler.startTask(true, "update");
            profiler.startTask(true, "physics");
            Thread.Sleep(20);
            profiler.stopTask(true, "physics");
            profiler.stopTask(true, "update");
            profiler.startTask(true, "draw");
            // Stopping the outer task while draw is still open throws a plain Exception.
            Assert.Throws<Exception>(() => profiler.stopTask(true, "test-frame"));
            // finishTaskCycle closes the frame task anyway, so the log can print the tree: update
            // and physics nested, draw beside update.
            profiler.finishTaskCycle("test-frame");
            profiler.log("test-frame", false);

            string text = present(graphics);
            Assert.Contains("Error: missed frame", text);
            Assert.Contains("Warning: disk almost full", text);
            Match counter = Regex.Match(text, @"Message: test-update: 0\{(\d+),(\d+)\}");
            Assert.True(counter.Success && int.Parse(counter.Groups[1].Value) >= 20 && counter.Groups[1].Value == counter.Groups[2].Value, text);
            Assert.Matches(@"Debug: test-frame -> Av: \d+\.\d\d Min: .*\n.*Debug: \|_update -> Av: \d+\.\d\d .*\n.*Debug: [| ] \|_physics -> Av: \d+\.\d\d .*\n.*Debug: \|_draw -> Av: ", text);

            // Entries printed once a frame are gone the next frame; fixed ones stay.
            text = present(graphics);
            Assert.Contains("Warning: disk almost full", text);
            // The second frame no longer shows the one-frame error, while the fixed warning
            // remains.
            Assert.DoesNotContain("missed frame", text);
        }

        [Fact]
        public void DerivedGlobalMatricesFollowWorldViewAndProjection()
        {
            BCGlobalInfo shared = BCGlobalInfo.instance;
            // A fresh instance from the non-public constructor starts from defaults. The shared
            // one is put back in finally so other tests keep their matrices.
            BCGlobalInfo.instance = (BCGlobalInfo)Activator.CreateInstance(typeof(BCGlobalInfo), true);
            try
            {
                BCGlobalInfo info = BCGlobalInfo.instance;
                // The loop assumes the derived indices run contiguously from
                // WORLD_VIEW_PROJECTION_INDEX to NORMAL_TRANSFORMATION_INDEX, all identity before
                // any input is set.
                for (int i = BCGlobalInfo.WORLD_VIEW_PROJECTION_INDEX; i <= BCGlobalInfo.NORMAL_TRANSFORMATION_INDEX; i++)
                {
                    Assert.Equal(Matrix.Identity, info.getMatrix(i));
                }
                Matrix world = Matrix.CreateScale(2, 1, 1) * Matrix.CreateRotationY(0.5f);
                Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(1, 1.5f, 1, 100);
                info.setMatrix(BCGlobalInfo.WORLD_INDEX, world);
                info.setMatrix(BCGlobalInfo.VIEW_INDEX, view);
                info.setMatrix(BCGlobalInfo.PROJECTION_INDEX, projection);
                Assert.Equal(world * view * projection, info.getMatrix(BCGlobalInfo.WORLD_VIEW_PROJECTION_INDEX));
                Assert.Equal(view * projection, info.getMatrix(BCGlobalInfo.VIEW_PROJECTION_INDEX));
                Assert.Equal(Matrix.Invert(view), info.getMatrix(BCGlobalInfo.VIEW_INVERSE_INDEX));
                // Normals use the inverse transpose of world, so the non-uniform scale of 2 on X
                // is undone correctly.
                Assert.Equal(Matrix.Transpose(Matrix.Invert(world)), info.getMatrix(BCGlobalInfo.NORMAL_TRANSFORMATION_INDEX));
            }
            finally
            {
                BCGlobalInfo.instance = shared;
            }
        }

        [Fact]
        public void WeightSortedListsGiveAscendingWeightsWithTiesInInsertionOrder()
        {
            // The constructor's two numbers are sizing arguments whose meaning this test does not
            // rely on.
            BCSortedIndexedList<string> list = new BCSortedIndexedList<string>(2, 30);
            string[] names = { "c", "a1", "b1", "a2", "d", "first", "b2", "a3" };
            float[] weights = { 25, 5, 15, 5, 40, -3, 15, 5 };
            for (int i = 0; i < names.Length; i++)
            {
                list.add(names[i], weights[i]);
            }
            List<string> order = new List<string>();
            while (list.advance())
            {
                order.Add(list.get());
            }
            // Sorted by weight: -3, three 5s, two 15s, 25, 40. Equal weights keep insertion order:
            // a1 a2 a3, then b1 b2.
            Assert.Equal(new[] { "first", "a1", "a2", "a3", "b1", "b2", "c", "d" }, order);

            // Reset empties the list, so it reports size 0 and advance gives nothing.
            list.reset();
            Assert.Equal(0, list.getSize());
            Assert.False(list.advance());
        }

        [Fact]
        public void RegularOctreeQueriesLinksPrunesAndCountsItsNodes()
        {
            // An 8-unit cube at depth 2: 8 branches of 4 units, 64 leaves of 2.
            BCOctree<string> octree = new BCOctree<string>(null, (initiatorData, owner) => "leaf " + owner.center, null, Vector3.Zero, 8, 8, 8, 2, -1, true);
            // 4 × 4 × 4 leaves of 2 units each, with centres at ±1 and ±3 on each axis.
            Assert.Equal(64, octree.getLeafs().Count);

            List<BCOctree<string>> found = new List<BCOctree<string>>();
            BCBoundingVolume box = new BCCubeBounding(new Vector3(-0.5f, 0.5f, 0.5f), new Vector3(0.5f, 1.5f, 1.5f), null);
            // The box straddles x = 0 and lies inside y and z 0..2, so it touches exactly the
            // leaves centred at (-1, 1, 1) and (1, 1, 1).
            octree.getCoincident(ref found, ref box, 2);
            Assert.Equal(new[] { "leaf " + new Vector3(-1, 1, 1), "leaf " + new Vector3(1, 1, 1) }, found.ConvertAll(leaf => leaf.getData()));

            Log log = new Log();
            octree.calculateNeighbors(log);
            // Slot 21 is (+x, 0, 0).
            Assert.Equal(new Vector3(3, 1, 1), found[1].neighbors[21].center);
            // The (3, 1, 1) leaf is at the cube's +x edge at x = 4, so it has no +x neighbour.
            Assert.Null(found[1].neighbors[21].neighbors[21]);

            // Only leaves touching the box survive; depth 1 and up are kept whole.
            BCBasicNode boxNode = new BCBasicNode();
            boxNode.transform = Matrix.CreateTranslation(1, 1, 1);
            // An oriented cube at (1, 1, 1) with half-size 0.5 fits inside one leaf, so only that
            // leaf survives at depth 2.
            octree.invalidateOutsideOf(1, new[] { new BCOrientedCubeBounding(boxNode, new Vector3(0.5f)) }, log);
            Assert.Equal(new Vector3(1, 1, 1), Assert.Single(octree.getLeafs()).center);
            log.lines.Clear();
            octree.resetCountLF();
            octree.countLF();
            octree.logCountLF(log);
            // The expected lines fit one root, the eight depth-1 nodes kept whole and the single
            // surviving leaf.
            Assert.Contains("count 2: 1", log.lines);
            Assert.Contains("count 1: 8", log.lines);
            Assert.Contains("count 0: 1", log.lines);

            BCOctreesIntersection meeting = content(new GameServiceContainer()).Load<BCOctreesIntersection>(data + "intersection");
            Assert.Equal("roomA", meeting.sourceName);
            Assert.Equal(0, meeting.sourceIntersections[0].a);
            Assert.Equal(new[] { 3, 5 }, meeting.sourceIntersections[0].b);
            Assert.Equal("roomB", meeting.destinationName);
            Assert.Equal(new[] { 0 }, meeting.destinationIntersections[0].b);
            // The first transition bounding contains the point at x = 4.4 but not the one at x =
            // 4.6.
            Assert.Equal(ContainmentType.Contains, meeting.transitionBoundings[0].Contains(new Vector3(4.4f, 0.9f, 1.9f)));
            Assert.Equal(ContainmentType.Disjoint, meeting.transitionBoundings[0].Contains(new Vector3(4.6f, 0, 0)));
        }

        [Fact]
        public void ProceduralRotatorWrapsAFullTurn()
        {
            // Radius 2 round Y at 1 rad per 100 ms.
            BCProceduralRotator rotator = new BCProceduralRotator(2, 0, 1, 0, 100);
            // The first 0.32 s frame turns 3.2 rad, putting the point at (2 sin 3.2, 0, 2 cos 3.2)
            // ≈ (-0.117, 0, -1.997).
            near(new Vector3(2 * (float)Math.Sin(3.2), 0, 2 * (float)Math.Cos(3.2)), Vector3.Transform(Vector3.Zero, rotator.getRotationMatrix(frame(0.32))));
            // The same call again accumulates 6.4 rad. That wraps to 6.4 - 2π ≈ 0.117, giving (2
            // sin 0.117, 0, 2 cos 0.117) ≈ (0.233, 0, 1.986).
            near(new Vector3(0.233f, 0, 1.986f), Vector3.Transform(Vector3.Zero, rotator.getRotationMatrix(frame(0.32))));
        }

        [Fact]
        public void CursorRayAndDebugDrawingUseTheCamera()
        {
            GraphicsDevice graphics = device(true);
            BCCursor cursor = new BCCursor(graphics, new Texture2D(graphics, 16, 16));
            Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView((float)Math.PI / 2, 16f / 9, 1, 100);
            // (640, 360) is the centre of a 1280 × 720 screen, so the ray runs straight down the
            // view axis. It starts on the near plane, 1 in front of the camera at z = 10.
            cursor.update(640, 360);
            Ray ray = cursor.calculateCursorRay(projection, view);
            near(new Vector3(0, 0, 9), ray.Position);
            near(new Vector3(0, 0, -1), ray.Direction);
            // The top right corner looks 10 * tan 45 up and 16 / 9 as far right at the origin's depth.
            cursor.update(1280, 0);
            ray = cursor.calculateCursorRay(projection, view);
            // Extending the ray back to z = 0, the plane 10 from the camera: a 90° field of view
            // gives a half-height of 10, and 16/9 aspect gives a half-width of 160/9.
            near(new Vector3(160f / 9, 10, 0), ray.Position - ray.Direction * (ray.Position.Z / ray.Direction.Z));

            BCDrawUtil.drawRay(ray, Color.Red, graphics, 5, Matrix.CreateTranslation(1, 2, 3));
            // drawRay leaves its transform in the global world matrix after drawing.
            Assert.Equal(Matrix.CreateTranslation(1, 2, 3), BCGlobalInfo.instance.getMatrix(BCGlobalInfo.WORLD_INDEX));

            // A rock of radius 2 at (10, 0, 0) and a wall along z = -4 span 20 x 6: the top view fits the width.
            BCObstacle rock = new BCObstacle();
            rock.transform = Matrix.CreateTranslation(10, 0, 0);
            rock.radius = 2;
            BCSkirmishSpacesDrawer drawer = new BCSkirmishSpacesDrawer();
            drawer.addSkirmishSpace(new BCSkirmishSpace("field", new[] { rock },
                new[] { new BCPair<Vector3, Vector3>(new Vector3(0, 0, -4), new Vector3(20, 0, -4)) }, new[] { new Vector3(0, 0, 1) }), null);
            BCGlobalInfo.instance.setMatrix(BCGlobalInfo.VIEW_INDEX, view);
            BCGlobalInfo.instance.setMatrix(BCGlobalInfo.PROJECTION_INDEX, projection);
            drawer.draw(graphics, frame(1 / 60.0), 0, 1);
            // The area spans x 0..20 and z -4..2, so 20 × 6. At 16/9, a width of 20 needs a height
            // of 11.25, which already covers 6, so the width sets the size.
            Assert.Equal(Matrix.CreateOrthographic(20, 11.25f, -1000, 1000), drawer.orthographic);
            // (10, -1) is the middle of that area. lookDown must put it at the view's origin.
            Vector3 middle = Vector3.Transform(new Vector3(10, 0, -1), drawer.lookDown);
            Assert.Equal(0, middle.X, 3);
            Assert.Equal(0, middle.Y, 3);
            Assert.Equal(view, BCGlobalInfo.instance.getMatrix(BCGlobalInfo.VIEW_INDEX));
            // Drawing the top view restores the camera matrices it replaced.
            Assert.Equal(projection, BCGlobalInfo.instance.getMatrix(BCGlobalInfo.PROJECTION_INDEX));
        }

        [Fact]
        public void OverdrawViewCountsInTheStencilAndRestoresTheCamera()
        {
            GraphicsDevice graphics = device(true);
            BCSceneComplexity overdraw = new BCSceneComplexity(graphics);
            overdraw.prepareSceneComplexity(graphics);
            // Preparing turns off colour writes and makes each pixel drawn raise its stencil
            // count, saturating at the top.
            Assert.Equal(ColorWriteChannels.None, graphics.RenderState.ColorWriteChannels);
            Assert.Equal(StencilOperation.IncrementSaturation, graphics.RenderState.StencilPass);

            Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
            BCGlobalInfo.instance.setMatrix(BCGlobalInfo.VIEW_INDEX, view);
            overdraw.postProcessSceneComplexity(4, graphics, frame(1 / 60.0));
            // The last pass draws stencil value 3, then colour, depth and the camera come back.
            Assert.Equal(3, graphics.RenderState.ReferenceStencil);
            Assert.Equal(ColorWriteChannels.All, graphics.RenderState.ColorWriteChannels);
            // Stencil testing is off again afterwards, so later drawing is not masked by the
            // counts.
            Assert.False(graphics.RenderState.StencilEnable);
            Assert.Equal(view, BCGlobalInfo.instance.getMatrix(BCGlobalInfo.VIEW_INDEX));
        }
    }
}
