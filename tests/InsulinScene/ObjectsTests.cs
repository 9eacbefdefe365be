/*
 * Covers how objects live in a scene: dynamic objects entering, moving between and leaving octree
 * nodes, static objects built from content, and an ellipse part falling under physics onto a
 * floor. It also covers per-frame collision bookkeeping and the resolvers that turn script text
 * into fuzzy sets, goals, render strategies, formats and materials. Scene tests start OSD with
 * startOsd, which resets the thread pool and the model cache, and advance it with tick, which
 * fails on a global application exception after each frame. Probe, Box and Ball count what the
 * scene does to them, and leafAt with holds finds a point's node and checks its part lists.
 * onThread runs work on a named thread and rethrows its exception, for code that keys state by
 * thread name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Game;
using Game.Game;
using Insulin;
using Insulin.AI;
using Insulin.Scene;
using Insulin.Scene.Conditions.Model;
using Insulin.Scene.Conditions.ModelRegistrator;
using Insulin.Scene.Conditions.ModelRegistrator.Empty;
using Insulin.Scene.Object;
using Insulin.Scene.Object.Collision;
using Insulin.Scene.Object.Dynamic;
using Insulin.Scene.Util;
using Insulin.Scene.Util.ConcreteObjects;
using Insulin.Scene.Util.ConcreteObjects.Event.Model.Concrete;
using Insulin.Scene.Conditions.ConcreteConditions.AuxLight;
using Insulin.Scene.Util.ConcreteObjects.Base;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.AI.FuzzyLogic;
using SyveVel.AI.FuzzyLogic.Defuzzification;
using SyveVel.AI.FSM;
using SyveVel.AI.Goal;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Util.RenderStates;
using SyveVel.Common;
using SyveVel.Common.Bounding;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Common.Threading.Pool;
using SyveVel.Script;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util.Sort.Octree;
using Tests;
using Xunit;

namespace InsulinSceneTests
{
    public class ObjectsTests
    {
        /// <summary>Starts OSD as its start test does and returns its running scene state.</summary>
        private static (INEngine, SceneState) startOsd()
        {
            // The pool is a static singleton, cleared so no pool from an earlier test's engine is
            // still set when this engine is built.
            BCThreadPool.instance = null;
            ProgramFolder.use("OSD");
            // Models are kept per scene id, and every test's scene is "osd".
            INModelData<object>.clearLoadedModels();
            INEngine engine = new INEngine(new GameInitializer(), "Content/gameAssets/whiteBackground");
            // One frame runs the initializer, so the scene state exists when it is fetched below.
            engine.Tick();
            return (engine, (SceneState)engine.getState(SceneState.ID));
        }

        private static void tick(INEngine engine)
        {
            engine.Tick();
            // Checked after every frame, so a failure stops at the frame that raised it.
            Assert.Null(BCGlobalInfo.instance.getGlobalApplicationException());
        }

        private static INSceneNode<object> leafAt(INScene<object> scene, Vector3 point)
        {
            List<BCOctree<INSceneNode<object>>> nodes = new List<BCOctree<INSceneNode<object>>>();
            // The bounding is a zero-size cube at the point. If the point lies in no node,
            // nodes[0] throws ArgumentOutOfRangeException.
            scene.getLogicIntersectingNodes(nodes, new BCCubeBounding(point, point, null));
            return nodes[0].getData();
        }

        private static bool holds(SyveVel.Util.BCPooledLinkedList<INScenePart<object>> list, INScenePart<object> part)
        {
            // Compares by reference, walking the pooled list from its first node.
            for (var it = list.First(); it != null; it = it.Next) if (it.Value == part) return true;
            return false;
        }

        private class Probe : INDynamicSceneObject<object>
        {
            public ProbePart visual, collision;
            /// <summary>
            /// updates counts onUpdate calls and draws counts slowerDrawImpl calls; the first test
            /// expects the two to match.
            /// </summary>
            public int updates, draws;
            public Probe(Vector3 at) : base(1)
            {
                visual = new ProbePart(this, INScenePart<object>.VISUAL_PART, at);
                collision = new ProbePart(this, INScenePart<object>.COLLISION_PART, at);
            }
            public override int getVisualPartCount() { return visual == null ? 0 : 1; }
            public override INScenePart<object> getVisualPart(int index) { return visual; }
            public override int getCollisionPartCount() { return 1; }
            public override INScenePart<object> getCollisionPart(int index) { return collision; }
            public override void handleEvent(object evt) { }
            protected override void onUpdate(GameTime gameTime) { updates++; }
            protected override void resolveRegistrators(out INModelRegistrator<object>[] draw, out INModelRegistrator<object>[] shadow)
            {
                // Empty registrators for both drawing and shadows, so the probe registers no
                // models.
                draw = new INModelRegistrator<object>[] { new INEmptyRegistrator<object>() };
                shadow = new INModelRegistrator<object>[] { new INEmptyRegistrator<object>() };
            }
            protected override void slowerDrawImpl(GameTime gameTime) { draws++; }
            protected override void slowerShadowMapDrawImpl(GameTime gameTime) { }
        }

        private class ProbePart : INDynamicSceneObjectPart<object>
        {
            public Vector3 center;
            public int additions, removals;
            public ProbePart(INSceneObject<object> owner, int type, Vector3 center) : base(owner, type, 0) { this.center = center; }
            /// <summary>
            /// Counts every node that reports adding or removing this part, so a test can check
            /// each addition was matched by a removal.
            /// </summary>
            public override void onAddition(object nodeData) { additions++; }
            public override void onRemoval(object nodeData) { removals++; }
            public override Vector3 getCenter() { return center; }
            public override Matrix getTransform() { return Matrix.CreateTranslation(getCenter()); }
            /// <summary>
            /// A 2-unit cube around the center, so a probe at (-5, 1, -5) spans (-6, 0, -6) to (-4,
            /// 2, -4).
            /// </summary>
            public override BCBoundingVolume getBounding() { return new BCCubeBounding(getCenter() - Vector3.One, getCenter() + Vector3.One, null); }
            protected override void update(GameTime gameTime) { }
            protected override void onSceneUpdateEnd(GameTime gameTime) { }
            protected override void resolveRegistrators(out INModelRegistrator<object>[] draw, out INModelRegistrator<object>[] shadow)
            {
                draw = new INModelRegistrator<object>[] { new INEmptyRegistrator<object>() };
                shadow = new INModelRegistrator<object>[] { new INEmptyRegistrator<object>() };
            }
            protected override void slowerDrawImpl(GameTime gameTime) { }
            protected override void slowerShadowMapDrawImpl(GameTime gameTime) { }
        }

        private static Probe addProbe(INEngine engine, INScene<object> scene, Vector3 at)
        {
            Probe probe = new Probe(at);
            probe.setScene(scene);
            // The probe has no script, so it is given the direct-light condition by name.
            probe.setDisplayCondition("direct-light");
            scene.addDynamicObject(probe);
            // One frame runs after the add; the tests read the probe in the scene's lists and
            // nodes only after it.
            tick(engine);
            return probe;
        }

        private static INScene<object> otherScene(INEngine engine)
        {
            // A second scene from OSD's scene script and octree. It is not registered with the
            // engine, so the tests drive it by hand with processScene and endSceneProcess.
            return new INScene<object>(new BCPropertyScript("Content/scenes/scene"), new GameCameraFactory(),
                engine.content.Load<BCIrregularOctreeDescriptor>("Content/scenes/octree"));
        }

        [Fact]
        public void DynamicObjectIsAddedDrawnUpdatedMovedRemovedAndResetIntoAnotherScene()
        {
            var (engine, state) = startOsd();
            INScene<object> scene = state.scene;
            Vector3 left = new Vector3(-5, 1, -5), right = new Vector3(5, 1, -5);
            Probe probe = addProbe(engine, scene, left);
            // Both leaves are found before anything moves, so the move and removal checks look at
            // the same nodes.
            INSceneNode<object> leftNode = leafAt(scene, left), rightNode = leafAt(scene, right);
            Assert.Same(probe, scene.dynamicSceneObjects.First().Value);
            Assert.True(holds(leftNode.getDynamicVisualParts(), probe.visual));
            Assert.True(holds(leftNode.getDynamicCollisionParts(), probe.collision));
            tick(engine);
            tick(engine);
            // Drawn and updated once a frame.
            Assert.Equal(probe.updates, probe.draws);
            // The add frame plus two more make three frames. The range allows the add frame's draw
            // to be missing, and the assert above keeps updates equal to draws either way.
            Assert.InRange(probe.draws, 2, 3);

            // Moved: the part leaves the left node for the right one.
            var from = new SyveVel.Util.BCPooledLinkedList<INSceneNode<object>>(1);
            var to = new SyveVel.Util.BCPooledLinkedList<INSceneNode<object>>(1);
            from.AddLast(leftNode);
            to.AddLast(rightNode);
            // Only the collision part moves, so the visual part stays in the left node.
            probe.collision.center = right;
            // The part is moved by hand from the left node's list to the right node's list; the
            // following frame makes the move show.
            scene.updateDynamicPart(probe.collision, from, to);
            tick(engine);
            Assert.False(holds(leftNode.getDynamicCollisionParts(), probe.collision));
            Assert.True(holds(rightNode.getDynamicCollisionParts(), probe.collision));

            // One part removed, the object stays.
            probe.visual.removeFromScene();
            tick(engine);
            Assert.False(holds(leftNode.getDynamicVisualParts(), probe.visual));
            Assert.Equal(1, scene.dynamicSceneObjects.Count());

            // Removed, then added again.
            probe.removeFromScene(false);
            tick(engine);
            Assert.Equal(0, scene.dynamicSceneObjects.Count());
            Assert.False(holds(rightNode.getDynamicCollisionParts(), probe.collision));
            // Every node the parts were added to heard of their removal.
            Assert.Equal(probe.visual.additions, probe.visual.removals);
            Assert.Equal(probe.collision.additions, probe.collision.removals);
            scene.addDynamicObject(probe);
            tick(engine);
            // Added again, the collision part goes to the right node, where its center now stands.
            Assert.True(holds(rightNode.getDynamicCollisionParts(), probe.collision));

            // Reset into another scene under another condition, at that scene's next frame.
            INScene<object> other = otherScene(engine);
            // The other scene's conditions are set up before the reset names one of them.
            other.syncInitConditions();
            probe.resetScene(other, "neutral", false);
            // The reset takes effect when the other scene processes and ends a frame; the first
            // scene's game time serves for that frame.
            other.processScene(scene.dataSet1.gameTime);
            other.endSceneProcess();
            Assert.Same(other, probe.owner);
            Assert.Equal("neutral", probe.getDisplayCondition().getName());
            Assert.Equal(0, scene.dynamicSceneObjects.Count());
            Assert.Same(probe, other.dynamicSceneObjects.First().Value);
            // The collision part has left the old scene's right node and sits in the same place in
            // the new scene.
            Assert.False(holds(rightNode.getDynamicCollisionParts(), probe.collision));
            Assert.True(holds(leafAt(other, right).getDynamicCollisionParts(), probe.collision));
        }

        [Fact]
        public void RefusedSecondSceneLeavesTheObjectOwnedByItsSceneAndRemovable()
        {
            var (engine, state) = startOsd();
            Probe probe = addProbe(engine, state.scene, new Vector3(-5, 1, -5));
            // A probe already owned by one scene refuses setScene to another, and ownership is
            // left unchanged.
            Assert.ThrowsAny<Exception>(() => probe.setScene(otherScene(engine)));
            Assert.Same(state.scene, probe.owner);
            probe.removeFromScene(false);
            tick(engine);
            Assert.Equal(0, state.scene.dynamicSceneObjects.Count());
        }

        [Fact]
        public void ResetSceneAddsAnObjectThatHasNoScene()
        {
            var (engine, state) = startOsd();
            Vector3 at = new Vector3(-5, 1, -5);
            Probe probe = new Probe(at);
            // resetScene on an object with no scene sets its scene and condition and adds it; the
            // next frame makes the add show.
            probe.resetScene(state.scene, "direct-light", false);
            tick(engine);
            Assert.Same(state.scene, probe.owner);
            Assert.Same(probe, state.scene.dynamicSceneObjects.First().Value);
            Assert.True(holds(leafAt(state.scene, at).getDynamicCollisionParts(), probe.collision));
        }

        /// <summary>A scene object base whose visual parts count the models they register for drawing.</summary>
        private class Box : INSceneObjectBase<object>
        {
            /// <summary>
            /// Each LOD the box's visual parts register for drawing, appended once per
            /// registration.
            /// </summary>
            public List<INLODModelPart<object>> registered = new List<INLODModelPart<object>>();
            public List<INScenePart<object>> hitBy = new List<INScenePart<object>>();
            public Box() : base(new BCPropertyScript("../../Data/Objects/box-entity"), 0, 0) { }
            public override void handleEvent(object evt)
            {
                // Adding is locked, so collision events handled on different threads never add to
                // the list at the same time.
                if (evt is INBasicCollisionEvent<object>) lock (hitBy) hitBy.Add(((INBasicCollisionEvent<object>)evt).partOfOther);
            }
            protected override INSceneVisualPartBase<object> createVisualPart(int partNumber) { return new BoxPart(this, partNumber); }
        }

        private class BoxPart : INSceneVisualPartBase<object>
        {
            private Box box;
            public BoxPart(Box owner, int partNumber) : base(owner, partNumber, 0) { box = owner; }
            /// <summary>
            /// Called on each draw registration, so the list grows by one entry per drawn frame.
            /// </summary>
            public override void atDrawRegistration(INLODModelPart<object> registered) { box.registered.Add(registered); }
        }

        private static Box addBox(INScene<object> scene)
        {
            Box box = new Box();
            box.setScene(scene);
            box.setDisplayCondition(box.getStartingCondition());
            // The box is static, unlike the probe, so it goes into the scene's static parts.
            scene.addStaticObject(box);
            return box;
        }

        [Fact]
        public void SceneObjectBaseFromContentIsDrawnInAFrameThatReturns()
        {
            var (engine, state) = startOsd();
            Box box = addBox(state.scene);
            // Two frames, so at least one drawn frame has registered the box's mesh.
            tick(engine);
            tick(engine);
            // The part registers its mesh, through the batched registrator, once a drawn frame.
            Assert.NotEmpty(box.registered);
            Assert.Equal("box", box.registered[0].getMeshPart().getProperty("name"));
            Assert.Equal("wood", box.getCollisionPart(0).materialProperties.name);
            // The floor's transformed bounding reaches (10, 0, 10), so its top lies at y 0, the
            // plane the ball test's strategy stops at.
            Assert.Equal(new Vector3(10, 0, 10), ((BCCubeBounding)box.getCollisionPart(0).getBounding()).getTransformedBounding().Max);
            // Set in another scene, its part's logic nodes are that scene's.
            INScene<object> other = otherScene(engine);
            // Unlike the dynamic probe in the refused-scene test, this static box accepts a second
            // scene.
            box.setScene(other);
            Assert.Same(other, box.getVisualPart(0).getLogicIntersectingSet().First().Value.scene);
        }

        [Fact]
        public void SceneObjectBaseWithNoConditionIsNotDrawn()
        {
            var (engine, state) = startOsd();
            Box box = addBox(state.scene);
            // A null condition after setting one stops drawing, so no model is ever registered.
            box.setDisplayCondition(null);
            tick(engine);
            tick(engine);
            Assert.Null(box.getDisplayCondition());
            Assert.Empty(box.registered);
        }

        /// <summary>A ball: an ellipse part moved by a physics object under a steady downward force, and one visual part.</summary>
        private class Ball : INDynamicSceneObject<object>, INGroundChangeListener<object>
        {
            public INPhysicsObject<object> physics;
            public INSceneEllipsePart<object> ellipse;
            public ProbePart visual;
            public List<INScenePart<object>> hit = new List<INScenePart<object>>();
            public INScenePart<object> ground;
            public Ball(Vector3 at) : base(1)
            {
                // Mass 1 and velocity cap 100, taking the argument order the physics test relies
                // on.
                physics = new INPhysicsObject<object>(this, at, 1, 100, 0, 1, 0.01f);
                // A steady pull of -50, so with mass 1 the ball falls at 50 per second squared.
                physics.worker.addConstantForce(new Vector3(0, -50, 0));
                // An ellipse part of radius 0.5 on every axis, moved by the physics object and
                // tested with FloorStrategy.
                ellipse = new INSceneEllipsePart<object>(this, new Vector3(0.5f), physics, 0.001f, 4, new FloorStrategy(), 0);
                visual = new BallPart(this);
                // The visual part is listed with the ellipse part.
                ellipse.visualParts.Add(visual);
                // The ball listens for ground changes, so ground holds the part last reported as
                // ground.
                ellipse.addGroundChangeListener(this);
            }
            public override int getVisualPartCount() { return 1; }
            public override INScenePart<object> getVisualPart(int index) { return visual; }
            public override int getCollisionPartCount() { return 1; }
            public override INScenePart<object> getCollisionPart(int index) { return ellipse; }
            public override void handleEvent(object evt)
            {
                if (evt is INBasicCollisionEvent<object>) lock (hit) hit.Add(((INBasicCollisionEvent<object>)evt).partOfOther);
            }
            public void onGroundChange(INScenePart<object> newGround) { ground = newGround; }
            /// <summary>
            /// On air there is no ground part, so it is set to null.
            /// </summary>
            public void forceOnAir() { ground = null; }
            protected override void resolveRegistrators(out INModelRegistrator<object>[] draw, out INModelRegistrator<object>[] shadow)
            {
                draw = new INModelRegistrator<object>[] { new INEmptyRegistrator<object>() };
                shadow = new INModelRegistrator<object>[] { new INEmptyRegistrator<object>() };
            }
            protected override void slowerDrawImpl(GameTime gameTime) { }
            protected override void slowerShadowMapDrawImpl(GameTime gameTime) { }
        }

        private class BallPart : ProbePart
        {
            private Ball ball;
            public BallPart(Ball ball) : base(ball, INScenePart<object>.VISUAL_PART, Vector3.Zero) { this.ball = ball; }
            /// <summary>
            /// The visual part's center follows the physics transform, so the visual part moves
            /// with the falling ball.
            /// </summary>
            public override Vector3 getCenter() { return BCMathUtil.extractPosition(ball.physics.getTransform()); }
        }

        /// <summary>The game's collision test: an ellipse of radius 0.5 stops on the plane y = 0 of a collision part base and slides along it.</summary>
        private class FloorStrategy : INSceneCollisionStrategy<object>
        {
            public void doTest(int collisionId, INScenePart<object> ball, INScenePart<object> other, Vector3 movement, bool usePlane, Vector3 normalOfPlane, INSceneCollisionData<object> data)
            {
                Vector3 center = ball.getCenter();
                float bottom = center.Y - 0.5f;
                // Only downward movement against a collision part base collides, and only when the
                // ball's bottom would reach y 0 or below.
                data.collided = other is INSceneCollisionPartBase<object> && movement.Y < 0 && bottom + movement.Y <= 0;
                if (!data.collided) return;
                // Fraction of the movement before touching. With the center at y 0.6 the bottom is
                // 0.1, so a move of -0.3 gives t = 0.1 / 0.3 ≈ 0.33. A bottom already below 0
                // gives a negative value, which is clamped to 0.
                data.t = Math.Clamp(bottom / -movement.Y, 0, 1);
                // The touch point is the center moved by t of the movement and lowered by the
                // radius; in the example it lies at y 0.6 - 0.1 - 0.5 = 0.
                data.collisionPoint = center + movement * data.t - new Vector3(0, 0.5f, 0);
                // The rest of the movement keeps only its horizontal part, so the ball slides
                // instead of passing through the floor.
                data.newMovement = new Vector3(movement.X, 0, movement.Z) * (1 - data.t);
                data.normalOfNewPlane = Vector3.Up;
                data.collisionPart = other;
            }
        }

        [Fact]
        public void EllipsePartFallsOntoAFloorAndRestsOnItWithCollisionEvents()
        {
            var (engine, state) = startOsd();
            // Called before any ellipse part is made in this test.
            INSceneEllipsePart<object>.onEncounterLoad();
            Box floor = addBox(state.scene);
            Ball ball = new Ball(new Vector3(5, 3, 5));
            ball.setScene(state.scene);
            ball.setDisplayCondition("direct-light");
            state.scene.addDynamicObject(ball);
            // Forty frames give the ball, starting with its center 3 above the floor, time to fall
            // and settle.
            for (int frame = 0; frame < 40; frame++) tick(engine);

            Vector3 at = BCMathUtil.extractPosition(ball.physics.getTransform());
            // The ball rests with its center one radius, 0.5, above the floor. X and Z stay at 5,
            // since no force acts sideways.
            Assert.Equal(0.5f, at.Y, 2);
            Assert.Equal(5f, at.X, 3);
            Assert.Equal(5f, at.Z, 3);
            INScenePart<object> floorPart = floor.getCollisionPart(0);
            // Collision events reach both sides: the ball hears of the floor part and the floor
            // hears of the ellipse part.
            Assert.Contains(floorPart, ball.hit);
            Assert.Contains(ball.ellipse, floor.hitBy);
            Assert.Same(floorPart, ball.ground);
        }
            private static BCPropertyScript script(params string[] keysAndValues)
        {
            BCPropertyScript result = new BCPropertyScript();
            // Entries are read as key, value pairs. An odd count throws IndexOutOfRangeException
            // on the last key.
            for (int i = 0; i < keysAndValues.Length; i += 2) result.setValue(keysAndValues[i], keysAndValues[i + 1]);
            return result;
        }

        private static void onThread(string name, ThreadStart work)
        {
            Exception thrown = null;
            // An exception is caught on the worker thread and rethrown after Join, so a failed
            // assert inside still fails the test. The thread's name is what the named-thread
            // checks key on.
            Thread thread = new Thread(() => { try { work(); } catch (Exception e) { thrown = e; } }) { Name = name };
            thread.Start();
            thread.Join();
            // Rethrowing this way replaces the exception's stack trace with this line's.
            if (thrown != null) throw thrown;
        }

        private class Crisp : BCFuzzyVariable
        {
            public float value;
            public Crisp(string name) : base(name) { }
            /// <summary>
            /// The fuzzy variable's input is whatever the test stores in value.
            /// </summary>
            public override float getValue() { return value; }
        }

        [Fact]
        public void FuzzySetsAreBuiltFromText()
        {
            Crisp health = new Crisp("health");
            // Set text reads name;shape;points; the bell shape is not known, so that set is
            // refused with false.
            Assert.True(INSetResolver.createSet(health, "low;left-wing;0,1:30:60"));
            Assert.True(INSetResolver.createSet(health, "mid;triangle;25:50,1:75"));
            Assert.True(INSetResolver.createSet(health, "high;right-wing;40:70,1:100"));
            Assert.False(INSetResolver.createSet(health, "odd;bell;0:1:2"));
            health.value = 45;
            health.fuzzify();
            // The low set is full up to 30 and reaches 0 at 60, so at 45 its degree is (60 - 45) /
            // 30 = 0.5.
            Assert.Equal(0.5f, health.getDOM("low"), 3);
            // The mid set rises from 25 to its peak at 50, so at 45 its degree is (45 - 25) / 25 =
            // 0.8.
            Assert.Equal(0.8f, health.getDOM("mid"), 3);
            // The high set rises from 40 to full at 70, so at 45 its degree is (45 - 40) / 30 =
            // 1/6.
            Assert.Equal(1 / 6f, health.getDOM("high"), 3);
        }

        [Fact]
        public void DefuzzificationStrategiesAreResolvedByName()
        {
            INDefuzzificationStrategyResolver resolver = new INDefuzzificationStrategyResolver();
            Assert.Same(BCMeanOfMaximumDefuzzification.instance, resolver.getStrategy("mean-of-maximum"));
            Assert.Same(BCCentroidDefuzzification.instance, resolver.getStrategy("centroid"));
            Assert.Same(BCAverageOfMaximaDefuzzification.instance, resolver.getStrategy("average-of-maxima"));
            // An unknown strategy name gives null, not an exception.
            Assert.Null(resolver.getStrategy("median"));
        }

        /// <summary>A goal that notes its name when the chooser takes it on.</summary>
        private class Named : BCGoal
        {
            private string name;
            private List<string> taken;
            public Named(string name, List<string> taken) { this.name = name; this.taken = taken; }
            /// <summary>
            /// The chooser's choice shows as the last name added here.
            /// </summary>
            public override void reset(GameTime time) { taken.Add(name); }
            public override void activate(GameTime time) { }
            public override int process(GameTime time) { return 0; }
            public override void terminate(GameTime time) { }
            public override bool handleMessage(GameTime time, BCTelegram telegram) { return false; }
        }

        private class Resolvers : INGoalResolver, INVariableResolver
        {
            public List<string> taken = new List<string>();
            public Dictionary<string, Crisp> inputs = new Dictionary<string, Crisp>();
            /// <summary>
            /// The agent and script are ignored; each goal is named by its type.
            /// </summary>
            public BCGoal createGoal(object agent, string type, BCPropertyScript script) { return new Named(type, taken); }
            public BCFuzzyVariable createVariable(string type, string name, string parameters)
            {
                Crisp variable = new Crisp(name);
                // Each '|'-separated part of the parameters becomes one set. The variable is kept
                // by name so the test can set its input.
                foreach (string set in parameters.Split('|')) INSetResolver.createSet(variable, set);
                inputs[name] = variable;
                return variable;
            }
        }

        [Fact]
        public void FuzzyChooserTakesAttackOrFleeByItsRules()
        {
            Resolvers resolvers = new Resolvers();
            BCPropertyScript rules = script(
                "fight-defuzzification-strategy", "centroid",
                "fight-goals", "wander", "fight-goals-to-evaluate", "attack|flee", "fight-default-goal", "wander",
                "wander-type", "wander", "attack-type", "attack", "flee-type", "flee",
                "fight-goals-consequent-variable-type", "crisp",
                "fight-goals-consequent-variable-parameters", "undesirable;left-wing;0,1:25:50|desirable;triangle;25:50,1:75|veryDesirable;right-wing;50:75,1:100",
                "fight-variables", "health|enemy",
                "health-type", "crisp", "health-parameters", "low;left-wing;0,1:30:60|high;right-wing;40:70,1:100",
                "enemy-type", "crisp", "enemy-parameters", "near;left-wing;0,1:10:30|far;right-wing;10:30,1:100",
                "fight-rules", "r1|r2|r3|r4",
                "r1", "((SET health high) AND (SET enemy near)) THEN attack veryDesirable",
                "r2", "((SET health low) AND (SET enemy near)) THEN flee veryDesirable",
                "r3", "((SET health high) OR (SET enemy far)) THEN flee undesirable",
                "r4", "(NOT (SET enemy near)) THEN attack undesirable");
            INGoal_FuzzyChooser chooser = new INGoal_FuzzyChooser("fight", this, resolvers, resolvers, new INDefuzzificationStrategyResolver(), rules, 1);
            GameTime time = new GameTime();
            resolvers.inputs["health"].value = 90;
            resolvers.inputs["enemy"].value = 5;
            // At health 90 and enemy 5, health is fully high and the enemy fully near, so r1 rates
            // attack very desirable. Low health is 0, so r2 adds nothing for flee, and r3 only
            // rates flee undesirable, so attack is taken.
            chooser.process(time);
            Assert.Equal("attack", resolvers.taken[resolvers.taken.Count - 1]);
            resolvers.inputs["health"].value = 10;
            // After health drops to 10, low is full and high is 0, so r2 rates flee very
            // desirable, r1 and r3 drop out, and reset makes the chooser take flee.
            chooser.reset(time);
            Assert.Equal("flee", resolvers.taken[resolvers.taken.Count - 1]);
        }

        [Fact]
        public void RenderStrategiesAreResolvedFromTheirNames()
        {
            // Names are split on '|'; settings for each strategy are read under the "water-"
            // prefix, as with water-minimum-alpha.
            BCRenderStateSetStrategy[] strategies = INRenderStrategyResolver.resolveRenderStrategies(script(
                "water-render-strategies", "additive-alpha|alpha-greater|transparency|no-cull",
                "water-minimum-alpha", "128", "water-transparency-write-depth", "false"), "water");
            Assert.IsType<BCAdditiveAlphaRenderStrategy>(strategies[0]);
            Assert.Equal(128, ((BCAlphaGreaterRenderStrategy)strategies[1]).minimumAlpha);
            Assert.IsType<BCTransparencyRenderStrategy>(strategies[2]);
            Assert.IsType<BCNoCullRenderStrategy>(strategies[3]);
            // "NONE" yields no strategies at all.
            Assert.Empty(INRenderStrategyResolver.resolveRenderStrategies(script("render-strategies", "NONE"), ""));
            // The singular form reads the "render-strategy" key, and draw-wire gives the wireframe
            // strategy.
            Assert.IsType<BCWireFrameRenderStrategy>(INRenderStrategyResolver.resolveRenderStrategy(script("render-strategy", "draw-wire")));
        }

        [Fact]
        public void DepthAndSurfaceFormatsAreResolvedFromTheirNames()
        {
            // Every enum value's own name maps back to that value.
            foreach (DepthFormat format in Enum.GetValues(typeof(DepthFormat)))
                Assert.Equal(format, INDepthFormatResolver.resolveFormat(format.ToString()));
            foreach (SurfaceFormat format in Enum.GetValues(typeof(SurfaceFormat)))
                Assert.Equal(format, INSurfaceFormatResolver.resolveFormat(format.ToString()));
            // The name must match the enum's case: SurfaceFormat has Color, so "color" throws.
            Assert.ThrowsAny<Exception>(() => INSurfaceFormatResolver.resolveFormat("color"));
        }

        [Fact]
        public void MaterialPropertiesCarryTheirSounds()
        {
            // Called for its side effects only; its engine and state are not used here.
            startOsd();
            INMaterialProperties material = new INMaterialProperties(script(
                "material-name", "mud", "collision-part-drag", "0.75", "particles-texture", "splash",
                "sound-type", "sound-effect",
                "hit-sound-file", "../../Data/Objects/hit", "hit-sound-min-repeat-time", "0.1", "hit-sound-instance-count", "2", "hit-sound-loop", "false",
                "walk-sound-file", "../../Data/Objects/walk", "walk-sound-min-repeat-time", "0", "walk-sound-instance-count", "1", "walk-sound-loop", "true",
                "walk-sound-volume", "0.5", "walk-sound-pitch", "-0.25"));
            Assert.Equal("mud", material.name);
            Assert.Equal(0.75f, material.drag);
            // A particles-texture setting gives the material splash info.
            Assert.True(material.hasSplashInfo);
            Assert.False(material.hitSound.isLooping());
            Assert.True(material.walkSound.isLooping());
            Assert.Equal(0.5f, material.walkSound.getVolume());
            Assert.Equal(-0.25f, material.walkSound.getPitch());
            // Without sound settings the material has no hit sound.
            Assert.Null(new INMaterialProperties(script("material-name", "stone", "collision-part-drag", "0")).hitSound);
        }

        [Fact]
        public void SceneNodesListTheirPartsAndLights()
        {
            var (engine, state) = startOsd();
            Box box = addBox(state.scene);
            INSceneNode<object> above = leafAt(state.scene, new Vector3(5, 5, 5));
            INSceneNode<object> below = leafAt(state.scene, new Vector3(5, -5, 5));
            // The box's visual part and its floor, which lies on the boundary between the two.
            Assert.Equal(new[] { box.getVisualPart(0) }, above.getStaticVisualParts());
            Assert.Equal(new[] { box.getCollisionPart(0) }, above.getStaticCollisionParts());
            Assert.Equal(new[] { box.getCollisionPart(0) }, below.getStaticCollisionParts());
            Assert.Equal(1, below.getStaticVisualPartsCount());
            // Once the cached lists are cleared, a node's first part list is a fresh one.
            INSceneNode<object>.clearCachedLists();
            Assert.Equal(0, below.getDynamicVisualParts().Count());

            // A light at the above node's point, with range 3 and span 1.
            INAuxLight<object> light = INAuxLight<object>.getAuxLight(new Vector3(5, 5, 5), 3, 1, 1, 0, 0, Color.Red, state.scene);
            Assert.False(above.hasAuxLights());
            above.addAuxLight(light);
            Assert.True(above.hasAuxLights());
            // The iterator is popped to walk the node's lights and pushed back after use.
            var lights = above.popAuxLightsIterator();
            Assert.Same(light, lights.getValue());
            lights.next();
            Assert.True(lights.hasEnded());
            above.pushAuxLightsIterator(lights);
        }

        [Fact]
        public void CollisionIdsAndTestedPartsAreKeptPerFrame()
        {
            var (engine, state) = startOsd();
            Probe probe = addProbe(engine, state.scene, new Vector3(-5, 1, -5));
            INCollisionIdManager<object> ids = state.scene.nodesCollisionManager;
            int first = ids.getCollisionId(), second = ids.getCollisionId();
            // Each call gives the next id.
            Assert.Equal(first + 1, second);
            Assert.False(probe.collision.testedForCollision(first));
            // The first query for an id reports false and marks the part, so a repeat for the same
            // id reports true.
            Assert.True(probe.collision.testedForCollision(first));
            // Marks are kept per id, so the next id starts unmarked.
            Assert.False(probe.collision.testedForCollision(second));
            // A node keeps one verifier per pool worker, found by the worker's name.
            INSceneNode<object> node = leafAt(state.scene, new Vector3(-5, 1, -5));
            bool[] answers = new bool[3];
            onThread("0", () => { answers[0] = node.testedForCollision(first); answers[1] = node.testedForCollision(first); });
            onThread("1", () => { answers[2] = node.testedForCollision(first); });
            // Thread "0" sees false then true, while thread "1" gets its own verifier and sees
            // false.
            Assert.Equal(new[] { false, true, false }, answers);
            // The frame's end forgets them and starts the ids again.
            tick(engine);
            // After the frame ends, ids start again from 0 and every mark is gone.
            Assert.Equal(0, ids.getCollisionId());
            Assert.False(probe.collision.testedForCollision(first));
        }

        private class Held : INTransformationManager<object>
        {
            public Matrix ended;
            public Held(Matrix transform) : base(null, transform) { }
            /// <summary>
            /// The future transform is the current one, so only setTransform changes it in this
            /// test.
            /// </summary>
            public override Matrix calculateFutureTransform(GameTime gameTime) { return getTransform(); }
            /// <summary>
            /// Records the transform handed over at the end of an update.
            /// </summary>
            public override void onTransformEndImpl(Matrix transform) { ended = transform; }
        }

        [Fact]
        public void TransformManagerShowsTheNewTransformOnlyToItsUpdaterUntilTheUpdateEnds()
        {
            Matrix start = Matrix.CreateTranslation(1, 0, 0), next = Matrix.CreateTranslation(2, 0, 0);
            Held manager = new Held(start);
            Matrix seenByUpdater = Matrix.Identity, seenByOther = Matrix.Identity;
            onThread("1", () =>
            {
                // The updating thread starts the update and sets the new transform, so only it
                // sees the new one until the update ends.
                manager.notifyUpdateStart();
                manager.setTransform(next);
                seenByUpdater = manager.getTransform();
                onThread("2", () =>
                {
                    seenByOther = manager.getTransform();
                    // Another thread still sees the old transform and may not set one during the
                    // update.
                    Assert.ThrowsAny<Exception>(() => manager.setTransform(start));
                });
            });
            Assert.Equal(next, seenByUpdater);
            Assert.Equal(start, seenByOther);
            manager.notifyUpdateEnd();
            Assert.Equal(next, manager.getTransform());
            Assert.Equal(next, manager.ended);
            // Outside an update, setTransform throws.
            Assert.ThrowsAny<Exception>(() => manager.setTransform(start));
        }

        [Fact]
        public void PhysicsObjectMovesByItsForcesUpToItsCapAndTakesAForcedPosition()
        {
            GameTime second = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            INPhysicsObject<object> physics = new INPhysicsObject<object>(null, Vector3.Zero, 2, 10, 0, 1, 0.01f);
            physics.userDesiredForce = new Vector3(100, 0, 0);
            physics.userDesiredForceUV = Vector3.UnitX;
            physics.worker.addConstantForce(new Vector3(0, -4, 0));
            // 100 / 2 per second is capped at 10; 4 / 2 pulls down at 2 per second.
            Matrix next = physics.calculateFutureTransform(second);
            Assert.Equal(new Vector3(10, -2, 0), BCMathUtil.extractPosition(next));
            // Commits the computed transform as the object's position.
            physics.onTransformEnd(next);
            physics.setMaxVelocityDecimator(0.5f);
            // The decimator 0.5 halves the cap from 10 to 5, so one more second moves X from 10 to
            // 15.
            Assert.Equal(15f, BCMathUtil.extractPosition(physics.calculateFutureTransform(second)).X, 3);

            // A forced position wins over the update's own result.
            physics.forceTransform(Matrix.CreateTranslation(3, 3, 3));
            physics.onTransformEnd(Matrix.CreateTranslation(99, 99, 99));
            // The forced translation (3, 3, 3) replaces the (99, 99, 99) handed to onTransformEnd,
            // in the worker and in the object alike.
            Assert.Equal(new Vector3(3, 3, 3), BCMathUtil.extractPosition(physics.worker.getTransform()));
            Assert.Equal(new Vector3(3, 3, 3), BCMathUtil.extractPosition(physics.getTransform()));
        }

        [Fact]
        public void StaticLauncherSwitchesTheConditionOfWhatTouchesIt()
        {
            var (engine, state) = startOsd();
            BCPropertyScript place = script("collision-model-front", "0,0,-1", "collision-model-up", "0,1,0", "collision-model-position", "0,0,0",
                "material-name", "water", "collision-part-drag", "1");
            BCCollisionModel floor = engine.content.Load<BCCollisionModel>("../../Data/Objects/floor");
            INSetConditionLauncher<object> toNeutral = new INSetConditionLauncher<object>(place, floor, 0, "neutral");
            // The OSD scene this test uses has no point-light condition, so this launcher names
            // one the scene does not know.
            INSetConditionLauncher<object> toUnknown = new INSetConditionLauncher<object>(place, floor, 0, "point-light");
            foreach (var launcher in new[] { toNeutral, toUnknown })
            {
                launcher.setScene(state.scene);
                state.scene.addStaticObject(launcher);
            }
            // The launcher's collision part is found in the node at (5, 5, 5).
            Assert.Contains(toNeutral.getCollisionPart(0), leafAt(state.scene, new Vector3(5, 5, 5)).getStaticCollisionParts());
            Box box = new Box();
            box.setScene(state.scene);
            // The box is set in the scene and given a condition but is not added to it.
            box.setDisplayCondition("direct-light");
            tick(engine);

            // Touched by a part of the box, as an ellipse part's touch events reach it.
            toUnknown.handleEvent(new INTouchEvent<object>(box.getVisualPart(0)));
            // A touch from a launcher whose condition is unknown leaves the box's condition
            // unchanged.
            Assert.Equal("direct-light", box.getDisplayCondition().getName());
            toNeutral.handleEvent(new INTouchEvent<object>(box.getVisualPart(0)));
            Assert.Equal("neutral", box.getDisplayCondition().getName());
            // The visual part's current condition follows its object's new condition.
            Assert.Same(box.getDisplayCondition(), box.getVisualPart(0).currentCondition);
        }
    }
}
