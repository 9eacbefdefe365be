using System;
using System.Collections.Generic;
using Game;
using Game.Game;
using Insulin;
using Insulin.Scene;
using Insulin.Scene.Conditions.Model;
using Insulin.Scene.Conditions.ModelRegistrator;
using Insulin.Scene.Conditions.ModelRegistrator.Empty;
using Insulin.Scene.Object;
using Insulin.Scene.Object.Collision;
using Insulin.Scene.Object.Dynamic;
using Insulin.Scene.Util;
using Insulin.Scene.Util.ConcreteObjects;
using Insulin.Scene.Util.ConcreteObjects.Base;
using Microsoft.Xna.Framework;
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
            BCThreadPool.instance = null;
            ProgramFolder.use("OSD");
            INEngine engine = new INEngine(new GameInitializer(), "Content/gameAssets/whiteBackground");
            engine.Tick();
            return (engine, (SceneState)engine.getState(SceneState.ID));
        }

        private static void tick(INEngine engine)
        {
            engine.Tick();
            Assert.Null(BCGlobalInfo.instance.getGlobalApplicationException());
        }

        private static INSceneNode<object> leafAt(INScene<object> scene, Vector3 point)
        {
            List<BCOctree<INSceneNode<object>>> nodes = new List<BCOctree<INSceneNode<object>>>();
            scene.getLogicIntersectingNodes(nodes, new BCCubeBounding(point, point, null));
            return nodes[0].getData();
        }

        private static bool holds(SyveVel.Util.BCPooledLinkedList<INScenePart<object>> list, INScenePart<object> part)
        {
            for (var it = list.First(); it != null; it = it.Next) if (it.Value == part) return true;
            return false;
        }

        private class Probe : INDynamicSceneObject<object>
        {
            public ProbePart visual, collision;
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
                draw = new INModelRegistrator<object>[] { new INEmptyRegistrator<object>() };
                shadow = new INModelRegistrator<object>[] { new INEmptyRegistrator<object>() };
            }
            protected override void slowerDrawImpl(GameTime gameTime) { draws++; }
            protected override void slowerShadowMapDrawImpl(GameTime gameTime) { }
        }

        private class ProbePart : INDynamicSceneObjectPart<object>
        {
            public Vector3 center;
            public ProbePart(INSceneObject<object> owner, int type, Vector3 center) : base(owner, type, 0) { this.center = center; }
            public override Vector3 getCenter() { return center; }
            public override Matrix getTransform() { return Matrix.CreateTranslation(getCenter()); }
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

        [Fact]
        public void DynamicObjectIsAddedDrawnUpdatedMovedRemovedAndResetIntoTheScene()
        {
            var (engine, state) = startOsd();
            INScene<object> scene = state.scene;
            Vector3 left = new Vector3(-5, 1, -5), right = new Vector3(5, 1, -5);
            Probe probe = new Probe(left);
            probe.setScene(scene);
            probe.setDisplayCondition("direct-light");
            scene.addDynamicObject(probe);
            tick(engine);
            INSceneNode<object> leftNode = leafAt(scene, left), rightNode = leafAt(scene, right);
            Assert.Same(probe, scene.dynamicSceneObjects.First().Value);
            Assert.True(holds(leftNode.getDynamicVisualParts(), probe.visual));
            Assert.True(holds(leftNode.getDynamicCollisionParts(), probe.collision));
            tick(engine);
            tick(engine);
            // Drawn and updated once a frame.
            Assert.Equal(probe.updates, probe.draws);
            Assert.InRange(probe.draws, 2, 3);

            // Moved: the part leaves the left node for the right one.
            var from = new SyveVel.Util.BCPooledLinkedList<INSceneNode<object>>(1);
            var to = new SyveVel.Util.BCPooledLinkedList<INSceneNode<object>>(1);
            from.AddLast(leftNode);
            to.AddLast(rightNode);
            probe.collision.center = right;
            scene.updateDynamicPart(probe.collision, from, to);
            tick(engine);
            Assert.False(holds(leftNode.getDynamicCollisionParts(), probe.collision));
            Assert.True(holds(rightNode.getDynamicCollisionParts(), probe.collision));

            // One part removed, the object stays.
            probe.visual.removeFromScene();
            tick(engine);
            Assert.False(holds(leftNode.getDynamicVisualParts(), probe.visual));
            Assert.Equal(1, scene.dynamicSceneObjects.Count());

            // A second scene is refused while the object is still in this one, and it stays owned here.
            INScene<object> other = new INScene<object>(new BCPropertyScript("Content/scenes/scene"), new GameCameraFactory(),
                engine.content.Load<BCIrregularOctreeDescriptor>("Content/scenes/octree"));
            Assert.ThrowsAny<Exception>(() => probe.setScene(other));
            Assert.Same(scene, probe.owner);

            // Removed, then added again.
            probe.removeFromScene(false);
            tick(engine);
            Assert.Equal(0, scene.dynamicSceneObjects.Count());
            Assert.False(holds(rightNode.getDynamicCollisionParts(), probe.collision));
            scene.addDynamicObject(probe);
            tick(engine);
            Assert.True(holds(rightNode.getDynamicCollisionParts(), probe.collision));

            // Reset into the scene under another condition.
            probe.resetScene(scene, "neutral", false);
            tick(engine);
            Assert.Equal("neutral", probe.getDisplayCondition().getName());
            Assert.Same(probe, scene.dynamicSceneObjects.First().Value);
            Assert.Equal(1, scene.dynamicSceneObjects.Count());

            // An object with no scene is reset into one: it is added there.
            Probe fresh = new Probe(left);
            fresh.resetScene(scene, "direct-light", false);
            tick(engine);
            Assert.Same(scene, fresh.owner);
            Assert.Equal(2, scene.dynamicSceneObjects.Count());
            Assert.True(holds(leftNode.getDynamicCollisionParts(), fresh.collision));
        }
            /// <summary>A scene object base whose visual parts count the models they register for drawing.</summary>
        private class Box : INSceneObjectBase<object>
        {
            public List<INLODModelPart<object>> registered = new List<INLODModelPart<object>>();
            public List<INScenePart<object>> hitBy = new List<INScenePart<object>>();
            public Box() : base(new BCPropertyScript("../../Data/Objects/box-entity"), 0, 0) { }
            public override void handleEvent(object evt)
            {
                if (evt is INBasicCollisionEvent<object>) lock (hitBy) hitBy.Add(((INBasicCollisionEvent<object>)evt).partOfOther);
            }
            protected override INSceneVisualPartBase<object> createVisualPart(int partNumber) { return new BoxPart(this, partNumber); }
        }

        private class BoxPart : INSceneVisualPartBase<object>
        {
            private Box box;
            public BoxPart(Box owner, int partNumber) : base(owner, partNumber, 0) { box = owner; }
            public override void atDrawRegistration(INLODModelPart<object> registered) { box.registered.Add(registered); }
        }

        [Fact]
        public void SceneObjectBaseFromContentIsDrawnInAFrameThatReturns()
        {
            var (engine, state) = startOsd();
            Box box = new Box();
            box.setScene(state.scene);
            box.setDisplayCondition(box.getStartingCondition());
            state.scene.addStaticObject(box);
            tick(engine);
            tick(engine);
            // The part registers its mesh, through the batched registrator, once a drawn frame.
            Assert.NotEmpty(box.registered);
            Assert.Equal("box", box.registered[0].getMeshPart().getProperty("name"));
            Assert.Equal("wood", box.getCollisionPart(0).materialProperties.name);
            Assert.Equal(new Vector3(10, 0, 10), ((BCCubeBounding)box.getCollisionPart(0).getBounding()).getTransformedBounding().Max);

            // No condition: the object is no longer drawn.
            box.setDisplayCondition(null);
            int drawn = box.registered.Count;
            tick(engine);
            Assert.Equal(drawn, box.registered.Count);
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
                physics = new INPhysicsObject<object>(this, at, 1, 100, 0, 1, 0.01f);
                physics.worker.addConstantForce(new Vector3(0, -50, 0));
                ellipse = new INSceneEllipsePart<object>(this, new Vector3(0.5f), physics, 0.001f, 4, new FloorStrategy(), 0);
                visual = new BallPart(this);
                ellipse.visualParts.Add(visual);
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
            public override Vector3 getCenter() { return BCMathUtil.extractPosition(ball.physics.getTransform()); }
        }

        /// <summary>The game's collision test: an ellipse of radius 0.5 stops on the plane y = 0 of a collision part base and slides along it.</summary>
        private class FloorStrategy : INSceneCollisionStrategy<object>
        {
            public void doTest(int collisionId, INScenePart<object> ball, INScenePart<object> other, Vector3 movement, bool usePlane, Vector3 normalOfPlane, INSceneCollisionData<object> data)
            {
                Vector3 center = ball.getCenter();
                float bottom = center.Y - 0.5f;
                data.collided = other is INSceneCollisionPartBase<object> && movement.Y < 0 && bottom + movement.Y <= 0;
                if (!data.collided) return;
                data.t = Math.Clamp(bottom / -movement.Y, 0, 1);
                data.collisionPoint = center + movement * data.t - new Vector3(0, 0.5f, 0);
                data.newMovement = new Vector3(movement.X, 0, movement.Z) * (1 - data.t);
                data.normalOfNewPlane = Vector3.Up;
                data.collisionPart = other;
            }
        }

        [Fact]
        public void EllipsePartFallsOntoAFloorAndRestsOnItWithCollisionEvents()
        {
            var (engine, state) = startOsd();
            INSceneEllipsePart<object>.onEncounterLoad();
            Box floor = new Box();
            floor.setScene(state.scene);
            floor.setDisplayCondition("direct-light");
            state.scene.addStaticObject(floor);
            Ball ball = new Ball(new Vector3(5, 3, 5));
            ball.setScene(state.scene);
            ball.setDisplayCondition("direct-light");
            state.scene.addDynamicObject(ball);
            for (int frame = 0; frame < 40; frame++) tick(engine);

            Vector3 at = BCMathUtil.extractPosition(ball.physics.getTransform());
            Assert.Equal(0.5f, at.Y, 2);
            Assert.Equal(5f, at.X, 3);
            Assert.Equal(5f, at.Z, 3);
            INScenePart<object> floorPart = floor.getCollisionPart(0);
            Assert.Contains(floorPart, ball.hit);
            Assert.Contains(ball.ellipse, floor.hitBy);
            Assert.Same(floorPart, ball.ground);
        }
    }
}
