using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.AI.FSM;
using SyveVel.AI.FuzzyLogic;
using SyveVel.AI.FuzzyLogic.Defuzzification;
using SyveVel.AI.FuzzyLogic.FuzzySets;
using SyveVel.AI.Goal;
using SyveVel.AI.SkirmishSpace;
using SyveVel.AI.SteeringBehaviors;
using SyveVel.AI.SteeringBehaviors.CombinationStrategies;
using SyveVel.Common;
using SyveVel.Util;
using SyveVel.Util.Obstacle;
using Xunit;

namespace SyveVelTests
{
    public class AiTests
    {
        static GameTime at(double seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            return new GameTime(t, TimeSpan.Zero, t, TimeSpan.Zero);
        }

        // ---- state machine ----
        class Logged : BCState<List<string>>
        {
            string name; int[] handles;
            public Logged(string name, params int[] handles) { this.name = name; this.handles = handles; }
            public override void enter(List<string> log) { log.Add(name + ".enter"); }
            public override void execute(List<string> log, GameTime time) { log.Add(name + ".exec"); }
            public override void exit(List<string> log) { log.Add(name + ".exit"); }
            public override bool onMessage(List<string> log, GameTime time, BCTelegram telegram)
            {
                if (Array.IndexOf(handles, telegram.messageType) < 0) return false;
                log.Add(name + ".msg" + telegram.messageType);
                return true;
            }
        }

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
            BCState<List<string>> a = new Logged("A", 1), b = new Logged("B");
            machine.setGlobalState(new Global());
            machine.setCurrentState(a);
            machine.update(at(0));
            machine.changeState(b);
            machine.update(at(0));
            machine.revertToPreviousState();
            Assert.True(machine.isInState(a));
            Assert.Equal(new[] { "G.exec", "A.exec", "A.exit", "B.enter", "G.exec", "B.exec", "B.exit", "A.enter" }, log);

            log.Clear();
            BCMessageDispatcher<List<string>> dispatcher = new BCMessageDispatcher<List<string>>(id => id == 1 ? machine : null);
            dispatcher.dispatchMessage(0, 0, 1, 1, null, at(0));  // current state takes it
            dispatcher.dispatchMessage(0, 0, 1, 2, null, at(0));  // only the global state does
            dispatcher.dispatchMessage(0, 0, 9, 1, null, at(0));  // nobody: dropped
            dispatcher.dispatchMessage(2, 0, 1, 2, null, at(0));
            dispatcher.dispatchMessage(0.5, 0, 1, 1, null, at(0));
            dispatcher.dispatchMessage(1, 0, 9, 1, null, at(0));
            Assert.Equal(new[] { "A.msg1", "G.msg2" }, log);
            double[] times = { 0.49, 0.51, 1.99, 2.01, 3 };
            string[] expected = { "", "A.msg1", "", "G.msg2", "" };
            for (int i = 0; i < times.Length; i++)
            {
                log.Clear();
                dispatcher.dispatchDelayedMessages(at(times[i]));
                Assert.Equal(expected[i], string.Join(",", log));
            }
        }

        // ---- goals ----
        class Steps : BCGoal
        {
            string name; int left; bool fails; List<string> log;
            public Steps(string name, int steps, bool fails, List<string> log) { this.name = name; left = steps; this.fails = fails; this.log = log; }
            public override void reset(GameTime time) { }
            public override void activate(GameTime time) { status = BCGoalStatus.ACTIVE; }
            public override int process(GameTime time)
            {
                activateIfInactive(time);
                log.Add(name);
                if (--left == 0) status = fails ? BCGoalStatus.FAILED : BCGoalStatus.COMPLETED;
                return status;
            }
            public override void terminate(GameTime time) { }
            public override bool handleMessage(GameTime time, BCTelegram telegram) { return false; }
        }

        class Plan : BCGoalComposite
        {
            public Plan() : base(null) { }
            public override void reset(GameTime time) { }
            public override void activate(GameTime time) { status = BCGoalStatus.ACTIVE; }
            public override int process(GameTime time)
            {
                activateIfInactive(time);
                status = processAllSubgoals(time);
                return status;
            }
            public override void terminate(GameTime time) { removeAllSubgoals(time); }
        }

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
            Assert.Equal(new[] { 0, 0, 0, 2 }, run(new Plan(), log, new Steps("a", 2, false, log), new Steps("b", 1, false, log), new Steps("c", 1, false, log)));
            Assert.Equal("a,a,b,c", string.Join(",", log));

            log.Clear();
            Assert.Equal(new[] { 0, 0, 3 }, run(new Plan(), log, new Steps("a", 2, false, log), new Steps("f", 1, true, log), new Steps("c", 1, false, log)));
            Assert.Equal("a,a,f", string.Join(",", log));
        }

        // ---- fuzzy ----
        class Crisp : BCFuzzyVariable
        {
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
            module.addRule("(VERY (SET health low)) THEN act hold");
            module.addRule("(FAIRLY (SET health low)) THEN act run");

            health.value = 45;  // low: 0.5
            module.fuzzify();
            module.evaluate("act");
            float hold = act.getDOM("hold"), run = act.getDOM("run");
            Assert.Equal(0.25f, hold, 5);
            Assert.Equal((float)Math.Sqrt(0.5), run, 5);
            Assert.Equal((25 * hold + 75 * run) / (hold + run), module.deFuzzify("act", BCAverageOfMaximaDefuzzification.instance), 3);
            Assert.Equal(75f, module.deFuzzify("act", BCMeanOfMaximumDefuzzification.instance), 3);
        }

        // ---- steering ----
        class Agent : BCSkirmishAgent
        {
            public float speed = 1, maxSpeed = 1;
            public Agent(float x, float z, BCCombinationStrategy strategy, float cap)
                : base(new BCBasicNode(), 0.5f, null, cap, strategy, 3, BCWeighted.forAuxiliaryForce)
            {
                moveTo(new Vector3(x, 0, z));
            }
            public void moveTo(Vector3 position) { ((BCBasicNode)agentNode).transform = Matrix.CreateTranslation(position); }
            public override float getSpeed() { return speed; }
            public override float getMaxSpeed() { return maxSpeed; }
            public override void setMaxSpeedPenalty(float penalty) { }
            public void step(float length)
            {
                calculateSteeringForce();
                moveTo(getPosition() + getHeading() * length);
            }
        }

        static Vector3 force(BCSteeringBehavior behavior)
        {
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
            near(new Vector3(0.5f, 0, 0), force(new BCBehaviorArrive2D(agent, 1, new Vector2(2, 0), 4)));
            near(new Vector3(0, 0, 1), force(new BCBehaviorArrive2D(agent, 1, new Vector2(0, 9), 4)));
            near(new Vector3(-0.6f, 0, -0.8f), force(new BCBehaviorFlee2D(agent, 1, new Vector2(3, 4))));

            Agent pursuer = new Agent(0, 0, BCWeighted.defaultInstance, 10);
            pursuer.setHeading(Vector3.UnitX);
            agent.moveTo(new Vector3(4, 0, 3));
            // the pursuer is expected at (5, 0) after covering the distance 5 at its speed
            near(new Vector3(-1, 0, 3) * (2 / (float)Math.Sqrt(10)), force(new BCBehaviorEvade2D(agent, 2, pursuer)));

            Vector3 wander = force(new BCBehaviorWander2D(agent, 2, 1, 0.1f, 0.2f, 0.5f));
            Assert.Equal(2, wander.Length(), 4);
            Assert.Equal(0, wander.Y);

            BCBehaviorFlee2D flee = new BCBehaviorFlee2D(agent, 1, new Vector2(4, 0));
            flee.behaviorWeight = 3;
            Vector3 weighted; bool aux;
            flee.getWeightedSteeringForce(out weighted, out aux);
            near(new Vector3(0, 0, 3), weighted);

            BCBehaviorSeek2D seek = new BCBehaviorSeek2D(agent, 1, new Vector2(8, 3));
            agent.manager.addBehavior(seek);
            agent.manager.addBehavior(flee);
            near(new Vector3(1, 0, 1), agent.manager.calculateSteeringForce());
            seek.removeFromManager();
            near(new Vector3(0, 0, 1), agent.manager.calculateSteeringForce());
        }

        [Fact]
        public void PrioritizedCombinationStopsAtTheCap()
        {
            Agent agent = new Agent(0, 0, BCPrioritizedWeighted.defaultInstance, 1.5f);
            agent.manager.addBehavior(new BCBehaviorSeek2D(agent, 1, new Vector2(10, 0)));
            agent.manager.addBehavior(new BCBehaviorSeek2D(agent, 1, new Vector2(5, 0)));
            agent.manager.addBehavior(new BCBehaviorSeek2D(agent, 1, new Vector2(0, 10)));
            near(new Vector3(1.5f, 0, 0), agent.calculateSteeringForce());
        }

        [Fact]
        public void AgentFollowsPathWaypointsInOrder()
        {
            Agent agent = new Agent(0, 0, BCWeighted.defaultInstance, 10);
            BCPooledLinkedList<BCPair<Vector2, Vector2>> path = new BCPooledLinkedList<BCPair<Vector2, Vector2>>();
            Vector2[] points = { Vector2.Zero, new Vector2(4, 0), new Vector2(4, 4), new Vector2(0, 4) };
            for (int i = 1; i < points.Length; i++)
                path.AddLast(new BCPair<Vector2, Vector2>(points[i - 1], points[i]));
            agent.manager.addBehavior(new BCBehaviorFollowPath2D(agent, 1, path));

            List<Vector2> used = new List<Vector2>();
            for (int step = 0; step < 300 && path.Count() > 0; step++)
            {
                if (used.Count == 0 || used[used.Count - 1] != path.First().Value.b)
                    used.Add(path.First().Value.b);
                agent.step(0.1f);
            }
            Assert.Equal(new[] { points[1], points[2], points[3] }, used);
            Assert.Equal(0, path.Count());
            Assert.True(Vector2.Distance(agent.getPosition2D(), points[3]) < 1.5f, "stopped at " + agent.getPosition2D());
        }

        [Fact]
        public void WallWhiskersPushAlongTheWallNormal()
        {
            Agent agent = new Agent(0, 0, BCWeighted.defaultInstance, 10);
            BCSkirmishSpace space = new BCSkirmishSpace("room", null,
                new[] { new BCPair<Vector3, Vector3>(new Vector3(3, 0, -5), new Vector3(3, 0, 5)) }, new[] { -Vector3.UnitX });
            space.updateAgent(1, agent);
            agent.setHeading(Vector3.UnitX);
            BCBehaviorAvoidWalls2D walls = new BCBehaviorAvoidWalls2D(agent, 1, 5);
            Vector3 f; bool aux;
            // forward whisker is 2 into the wall, over a useful length of 5 - 2 * 0.5
            walls.getSteeringForce(out f, out aux);
            Assert.True(aux);
            near(new Vector3(-0.5f, 0, 0), f);
            agent.setHeading(-Vector3.UnitX);
            near(Vector3.Zero, force(walls));
        }

        static BCObstacle box()
        {
            BCObstacle box = new BCObstacle();
            box.transform = Matrix.CreateTranslation(10, 0, 0);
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
            return Math.Min(Math.Min(12 - p.X, p.X - 8), Math.Min(2 - p.Y, p.Y + 2));
        }

        [Fact]
        public void AgentsHideAndCoverBehindABoxWithoutCuttingIntoIt()
        {
            Agent seeker = new Agent(0, -9, BCWeighted.defaultInstance, 10);
            foreach (bool hide in new[] { true, false })
            {
                Agent agent = new Agent(10.2f, 8, BCWeighted.defaultInstance, 10);
                BCSteeringBehavior behavior = hide
                    ? (BCSteeringBehavior)new BCBehaviorHide2D(agent, 1, box(), 0, seeker, 2, 1, 1)
                    : new BCBehaviorCover2D(agent, 1, box(), seeker, 2, 1, 1);
                agent.manager.addBehavior(behavior);
                float deepest = float.NegativeInfinity;
                for (int step = 0; step < 400; step++)
                {
                    agent.step(0.05f);
                    deepest = Math.Max(deepest, depth(agent));
                }
                Assert.True(deepest <= 0, (hide ? "hiding" : "covering") + " agent cut " + deepest + " into the box");
                Assert.True(Vector2.Distance(new Vector2(12, 1.8f), agent.getPosition2D()) < 0.7f, "stopped at " + agent.getPosition2D());
            }
        }
    }
}
