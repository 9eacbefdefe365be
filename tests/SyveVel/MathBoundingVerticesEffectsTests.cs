/*
 * Unit tests for the engine's math helpers, nodes and physics, bounding volumes, per-thread task
 * progress, vertex containers and effect composition. The math and bounding tests build their
 * scenes from small helpers: at wraps a transform in a node, part turns corners into a mesh part
 * whose mesh carries the placement, and floorWorld wraps one such part as collision geometry.
 * EffectsTests works on global state: startProgram changes the current directory and runs
 * initialization, and startWithTestHeaders then swaps in a composition config with emptied
 * generated folders. Each effect test starts one of these before composing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common;
using SyveVel.Common.Bounding;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Common.Bounding.Ellipse;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Common.Bounding.Sphere;
using SyveVel.Common.Index;
using SyveVel.Common.Threading;
using SyveVel.Common.Vertex;
using SyveVel.Configuration.EffectRegistry;
using SyveVel.Dynamic;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Effects.Composer.Engine;
using SyveVel.Effects.Composer.Engine.Adapters;
using SyveVel.Environment;
using SyveVel.Environment.Camera;
using SyveVel.Environment.Light;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Collision;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using SyveVel.Util;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util.GlobalInfo.Content;
using Tests;
using Xunit;

namespace SyveVelTests
{
    public class MathBoundingVerticesTests
    {
        /// <summary>
        /// Compares by Euclidean distance, so a 2D result can be checked by padding it with a zero
        /// Z. On failure the message prints both vectors.
        /// </summary>
        static void near(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
        {
            Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " but was " + actual);
        }

        static BCBasicNode at(Matrix transform)
        {
            BCBasicNode node = new BCBasicNode();
            node.transform = transform;
            return node;
        }

        static BCVertexComponent[] position(float x, float y, float z)
        {
            // A vertex with one POSITION component, enough for containers laid out for position
            // alone.
            return new[] { BCVertexComponent.init(BCVertexUsage.POSITION, x, y, z) };
        }

        // A mesh part of the given triangles under a mesh placed by meshTransform.
        static BCMeshPartBase part(Matrix meshTransform, Vector3[] corners)
        {
            BCMeshBase mesh = new BCMeshBase();
            mesh.transform = meshTransform;
            BCVertexPosContainer vertices = new BCVertexPosContainer();
            vertices.init(corners.Length);
            // Each corner is its own index, in order, so every three corners form one triangle.
            BCIndexContainer indices = new BCIndexContainer(corners.Length, corners.Length);
            for (int i = 0; i < corners.Length; i++)
            {
                vertices.addVertex(position(corners[i].X, corners[i].Y, corners[i].Z));
                indices[i] = i;
            }
            BCMeshPartBase result = new BCMeshPartBase(mesh, vertices, indices);
            // The part is built with the mesh as its parent. The plane test later moves the part
            // through floor.parent.
            mesh.addPart(result);
            return result;
        }

        static GameTime seconds(double elapsed)
        {
            TimeSpan span = TimeSpan.FromSeconds(elapsed);
            // All four spans share the elapsed value, so a step lasts elapsed seconds whichever
            // span is read.
            return new GameTime(span, span, span, span);
        }

        // --- BCMathUtil ---

        [Fact]
        public void ComparisonsTellValuesWithinTheRange()
        {
            // The tolerance lies between 0.0005 and 0.002: 1.0005 equals 1 but 1.002 does not. gte
            // and lwe accept values just past the bound in the same way, and between widens both
            // ends, so 10.0005 still counts as within 0 to 10.
            Assert.True(BCMathUtil.eq(1, 1.0005f));
            Assert.False(BCMathUtil.eq(1, 1.002f));
            Assert.True(BCMathUtil.gte(1, 1.0005f));
            Assert.True(BCMathUtil.lwe(1.0005f, 1));
            Assert.True(BCMathUtil.between(0, 10, 5));
            Assert.True(BCMathUtil.between(0, 10, 10.0005f));
            Assert.False(BCMathUtil.between(0, 10, -5));
            Assert.False(BCMathUtil.between(0, 10, 15));
        }

        [Fact]
        public void EpsilonizeLetsAHorizontalLineMeetAVerticalOne()
        {
            // Zero becomes EPSILON, and any other value comes back unchanged.
            Assert.Equal(BCMathUtil.EPSILON, BCMathUtil.epsilonize(0));
            Assert.Equal(3f, BCMathUtil.epsilonize(3));
            // y = 0 against x = 5.
            Vector2 meet = BCVertexUtil.intersect(Vector2.Zero, Vector2.UnitX, new Vector2(5, -3), new Vector2(0, 1));
            Assert.InRange(meet.X, 4.99f, 5.01f);
            Assert.InRange(meet.Y, -0.01f, 0.01f);
        }

        [Fact]
        public void QuadraticRootsComeInOrderAndWithinBounds()
        {
            float r1, r2;
            // x² - 3x + 2 factors as (x - 1)(x - 2), so the smaller root comes first. x² + 1 has
            // no real root, and a zero leading coefficient is refused.
            Assert.True(BCMathUtil.solveQuadraticEquation(1, -3, 2, out r1, out r2));
            Assert.Equal(1f, r1);
            Assert.Equal(2f, r2);
            Assert.False(BCMathUtil.solveQuadraticEquation(1, 0, 1, out r1, out r2));
            Assert.False(BCMathUtil.solveQuadraticEquation(0, 1, 1, out r1, out r2));

            float root = -1;
            // x² - 4x + 3 has roots 1 and 3, and the lowest one below the limit 5 is 1. For x² - 4
            // the roots are -2 and 2, and 2 is taken, so the negative root is passed over. With
            // limit 0.5 no root qualifies, the call fails, and root keeps its earlier 2.
            Assert.True(BCMathUtil.getLowestRoot(1, -4, 3, 5, ref root));
            Assert.Equal(1f, root);
            Assert.True(BCMathUtil.getLowestRoot(1, 0, -4, 5, ref root));
            Assert.Equal(2f, root);
            Assert.False(BCMathUtil.getLowestRoot(1, -4, 3, 0.5f, ref root));
            Assert.Equal(2f, root);
        }

        [Fact]
        public void FramesViewMatrixPlanarShadowsAndClosestPoint()
        {
            // Origin (1, 2, 3) with front +Z and up +Y: local X maps one unit along world X to (2,
            // 2, 3), and local +Z maps to (1, 2, 4).
            Matrix frame = BCMathUtil.createChangeOfFrame(new Vector3(1, 2, 3), -Vector3.Forward, Vector3.UnitY);
            near(new Vector3(2, 2, 3), Vector3.Transform(Vector3.UnitX, frame));
            near(new Vector3(1, 2, 4), Vector3.Transform(-Vector3.Forward, frame));
            Vector3 side, up, front, origin;
            BCMathUtil.decomposeChangeOfFrame3(frame, out side, out up, out front, out origin);
            Assert.Equal(new Vector3(1, 2, 3), origin);
            Assert.Equal(Vector3.UnitX, side);

            Vector3 eye = new Vector3(1, 2, 3);
            // Built from the same axes and eye, the view matrix has the same translation as
            // CreateLookAt. A point 5 ahead of the eye ends at z = -5, in front of a camera
            // looking along -Z.
            Matrix view = BCMathUtil.getViewMatrix(Vector3.UnitX, Vector3.UnitY, Vector3.Forward, eye);
            Matrix lookAt = Matrix.CreateLookAt(eye, eye + Vector3.Forward, Vector3.Up);
            near(lookAt.extractPosition(), view.extractPosition());
            near(new Vector3(0, 0, -5), Vector3.Transform(eye + 5 * Vector3.Forward, view));

            // Shadows on the floor y = -1, from a light overhead at (0, 10, 0) and from straight above.
            Plane floor = new Plane(Vector3.Up, 1);
            // From the light at (0, 10, 0) through (2, 3, 4) the direction is (2, -7, 4). Reaching
            // y = -1 takes 11/7 of it, which gives x = 22/7 and z = 44/7 after the divide by W.
            Vector4 p = Vector4.Transform(new Vector4(2, 3, 4, 1), BCMathUtil.createShadowMatrix(new Vector4(0, 10, 0, 1), floor));
            near(new Vector3(22f / 7, -1, 44f / 7), new Vector3(p.X, p.Y, p.Z) / p.W);
            // W = 0 marks a direction: the light comes from straight up, so the point drops
            // vertically to (2, -1, 4).
            p = Vector4.Transform(new Vector4(2, 3, 4, 1), BCMathUtil.createShadowMatrix(new Vector4(0, 1, 0, 0), floor));
            near(new Vector3(2, -1, 4), new Vector3(p.X, p.Y, p.Z) / p.W);

            float t, distanceSQ;
            // Projecting (4, 3, 0) onto the segment from the origin to (10, 0, 0) gives t = 4 / 10
            // = 0.4 and a squared gap of 3² = 9.
            BCMathUtil.getClosestPointData(Vector3.Zero, new Vector3(10, 0, 0), new Vector3(4, 3, 0), out t, out distanceSQ);
            Assert.Equal(0.4f, t, 4);
            Assert.Equal(9f, distanceSQ, 3);
            // The projection of (12, 1, 0) lies past the segment's end, and the call reports this
            // as an infinite squared distance.
            BCMathUtil.getClosestPointData(Vector3.Zero, new Vector3(10, 0, 0), new Vector3(12, 1, 0), out t, out distanceSQ);
            Assert.Equal(float.PositiveInfinity, distanceSQ);
            // (1, 0, 6) minus the ray origin is (0, 0, 6). Its dot with the direction (0, 0, 2) is
            // 12, and dividing by the squared length 4 gives 3, so the parameter is in units of
            // the unscaled direction.
            Assert.Equal(3f, BCMathUtil.getClosestPointParameter(new Ray(Vector3.UnitX, new Vector3(0, 0, 2)), new Vector3(1, 0, 6)));
        }

        [Fact]
        public void FrustumPlanesFaceOutAndScreenCoordinatesClampToThem()
        {
            // The camera sits at z = 10 looking towards the origin, with a 45 degree field of
            // view, aspect 1, near 1 and far 100. viewProj is built separately to match it.
            BCCamera camera = new BCFirstPersonHumanCamera(Vector3.Forward, new Vector3(0, 0, 10), MathHelper.PiOver4, 1, 1, 100);
            Matrix viewProj = Matrix.CreateLookAt(camera.position, Vector3.Zero, Vector3.Up)
                              * Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 1, 100);
            Plane[] planes = new Plane[6];
            BCMathUtil.calculateFrustum(viewProj, planes);

            // Near plane z = 9 facing the camera, far plane z = -90 facing away.
            near(-Vector3.Forward, planes[0].Normal);
            Assert.Equal(-9f, planes[0].D, 3);
            near(Vector3.Forward, planes[1].Normal);
            Assert.Equal(-90f, planes[1].D, 2);
            // Normals point outward. Every plane gives the origin, which is inside the frustum, a
            // negative distance, and a point far to the side or below is on the positive side of
            // at least one plane.
            foreach (Plane plane in planes)
                Assert.True(plane.DotCoordinate(Vector3.Zero) < 0);
            Assert.True(Array.Exists(planes, plane => plane.DotCoordinate(new Vector3(100, 0, 0)) > 0));
            Assert.True(Array.Exists(planes, plane => plane.DotCoordinate(new Vector3(0, -100, 0)) > 0));

            Vector2 min = -Vector2.One, max = Vector2.One, coordinate;
            bool clamped;
            // At distance 10 the half-width of the view is 10 tan(22.5°), about 4.14. So x = 2
            // lands at about 0.483 in the -1 to 1 range, inside, and nothing is clamped.
            BCMathUtil.getScreenCoordinates(new Vector4(2, 0, 0, 1), viewProj, planes, camera, min, max, out coordinate, out clamped);
            Assert.False(clamped);
            Assert.Equal(2 / (10 * (float)Math.Tan(MathHelper.PiOver4 / 2)), coordinate.X, 3);
            Assert.Equal(0f, coordinate.Y, 3);
            // Far off to the right: the point is brought back onto the right plane.
            BCMathUtil.getScreenCoordinates(new Vector4(100, 0, 0, 1), viewProj, planes, camera, min, max, out coordinate, out clamped);
            Assert.True(clamped);
            Assert.Equal(1f, coordinate.X, 3);

            // The expected 720 equals (0.8 + 1) / 2 · 800, with x = 1 held to the max 0.8. The
            // expected 150 equals (1 - 0.5) / 2 · 600, with Y counted down from the top.
            Vector2 screen = new Vector2(1, 0.5f), sprite;
            BCMathUtil.getSpriteCoordinates(new Vector2(-0.8f), new Vector2(0.8f), 800, 600, 0, ref screen, out sprite);
            near(new Vector3(720, 150, 0), new Vector3(sprite, 0));
        }

        [Fact]
        public void CircleBatchOfFourSegmentsClosesASquare()
        {
            // Four segments give eight endpoints, two per segment. Segment i runs from corner i to
            // corner i + 1, going from +X round to +Z, and the last one returns to the first
            // corner.
            Vector3[] lines = BCMathUtil.getCircleBatch(new Vector3(1, 5, 1), 2, 4);
            Assert.Equal(8, lines.Length);
            Vector3[] corners = { new Vector3(3, 0, 1), new Vector3(1, 0, 3), new Vector3(-1, 0, 1), new Vector3(1, 0, -1) };
            for (int i = 0; i < 4; i++)
            {
                near(corners[i], lines[i * 2]);
                near(corners[(i + 1) % 4], lines[i * 2 + 1]);
            }
        }

        // --- Nodes and physics ---

        [Fact]
        public void OffsetNodeFollowsTheNodeItIsPlacedOn()
        {
            // The worker is turned 90 degrees about Y, so the offset's (0, 0, 1) becomes (1, 0,
            // 0). Added to the worker's (10, 0, 0), that gives (11, 0, 0).
            BCBasicNode worker = at(Matrix.CreateRotationY((MathHelper.PiOver4 * 2)) * Matrix.CreateTranslation(10, 0, 0));
            BCOffsetNode offset = new BCOffsetNode(worker, Matrix.CreateTranslation(0, 0, 1));
            near(new Vector3(11, 0, 0), offset.getTransform().extractPosition());
            // getTransform combines with the worker's current transform on each call, so moving
            // the worker to (0, 4, 0) moves the offset to (0, 4, 1).
            worker.transform = Matrix.CreateTranslation(0, 4, 0);
            near(new Vector3(0, 4, 1), offset.getTransform().extractPosition());
        }

        [Fact]
        public void PlaneOnAMeshPartFollowsTheMesh()
        {
            BCMeshPartBase floor = part(Matrix.CreateScale(2) * Matrix.CreateTranslation(0, 5, 0), new Vector3[0]);
            // The local point (0, 1, 0) is scaled by 2 and raised by 5 to y = 7, so the placed
            // plane is y = 7 with D = -7.
            BCPlane plane = new BCPlane(Vector3.Up, Vector3.UnitY, floor);
            Plane placed = plane.getPlane();
            near(Vector3.Up, placed.Normal);
            Assert.Equal(-7f, placed.D, 4);

            // Replacing the mesh's transform with a 90 degree turn about Z turns the normal Up to
            // -X and carries (0, 1, 0) to (-1, 0, 0). The point (-1, 3, 0) then lies on the plane.
            floor.parent.transform = Matrix.CreateRotationZ((MathHelper.PiOver4 * 2));
            placed = plane.getPlane();
            near(-Vector3.UnitX, placed.Normal);
            Assert.Equal(0f, placed.DotCoordinate(new Vector3(-1, 3, 0)), 4);
        }

        [Fact]
        public void MotionFormulasIntegrateVelocityAndAcceleration()
        {
            // Position without acceleration is p + v t: (1, 2, 3) + 2 · (1, 1, 1) = (3, 4, 5).
            // With acceleration it is v t + a t² / 2 = 3 + 2 · 9 / 2 = 12 on each axis. The
            // velocity is (1, 1, 1) + 3 · (2, 0, 0) = (7, 1, 1).
            near(new Vector3(3, 4, 5), BCPhysicsUtil.getPosition(new Vector3(1, 2, 3), Vector3.One, 2));
            near(new Vector3(12), BCPhysicsUtil.getPosition(Vector3.Zero, Vector3.One, new Vector3(2), 3));
            near(new Vector3(7, 1, 1), BCPhysicsUtil.getVelocity(new Vector3(1, 1, 1), new Vector3(2, 0, 0), 3));
        }

        [Fact]
        public void PhysicNodeMovesUnderForcesUpToMaxSpeedAndRestsUntilWoken()
        {
            // Mass 2, max speed 3, drag 1 (times gravity), rests after 0.5 s slower than 0.1.
            BCPhysicNode node = new BCPhysicNode(Vector3.Zero, 2, 3, 1, 0.5f, 0.1f);
            // Each call steps one second: the future transform is computed from the node's state,
            // then applied, and the new position is read back.
            Func<Vector3> frame = () =>
            {
                node.setTransform(node.calculateFutureTransform(seconds(1)));
                return node.getTransform().extractPosition();
            };

            // A one-second push down gives 10 down, of which drag takes 9.8.
            node.addDynamicForce(new Vector3(0, -20, 0), 1);
            near(new Vector3(0, -0.2f, 0), frame());

            // The user's force along X is held to the max speed; drag stops the fall.
            node.setUserDesiredForce(new Vector3(100, 0, 0));
            node.setUserDesiredForceUV(Vector3.UnitX);
            near(new Vector3(3, -0.2f, 0), frame());
            near(new Vector3(3, 0, 0), node.getVelocity());

            // Without the force the node coasts (no drag sideways) until it is reported still.
            node.setUserDesiredForce(Vector3.Zero);
            near(new Vector3(6, -0.2f, 0), frame());
            // After the velocity is zeroed, two frames at the same place show that the node is not
            // moved again until a force is added.
            node.setVelocity(Vector3.Zero);
            near(new Vector3(6, -0.2f, 0), frame());
            near(new Vector3(6, -0.2f, 0), frame());

            // A constant force wakes it: 2 up per second on top of the kept 3 along X.
            node.addConstantForce(new Vector3(0, 4, 0));
            near(new Vector3(9, 1.8f, 0), frame());
        }

        // --- Bounding ---

        [Fact]
        public void CollisionHelpers2DFindOverlapsCrossingsAndTunnels()
        {
            // Each segment is given as start and end on one axis. Overlap counts when one segment
            // lies inside the other or they share a start, but [0, 2] and [2, 4], touching only at
            // 2, do not intersect.
            Assert.True(BCColissionUtil.SegmentVsSegment1DIntersection(0, 2, 0, 3));
            Assert.True(BCColissionUtil.SegmentVsSegment1DIntersection(0, 3, 0, 2));
            Assert.True(BCColissionUtil.SegmentVsSegment1DIntersection(0, 2, 0, 2));
            Assert.True(BCColissionUtil.SegmentVsSegment1DIntersection(1, 3, 0, 3));
            Assert.False(BCColissionUtil.SegmentVsSegment1DIntersection(0, 2, 2, 4));
            // A level segment at y = 0.5 crosses the box centred on the origin with sizes 2 and 1,
            // while at y = 3 it passes above.
            Assert.True(BCColissionUtil.segmentVsCenteredAABBIntersection(new Vector2(-2, 0.5f), new Vector2(2, 0.5f), 2, 1));
            Assert.False(BCColissionUtil.segmentVsCenteredAABBIntersection(new Vector2(-2, 3), new Vector2(2, 3), 2, 1));

            float t1, t2;
            // The ray from the origin along (1, 1) and the one from (2, 0) along (0, 1) meet at
            // (2, 2), two steps along each. Parallel rays give false.
            Assert.True(BCColissionUtil.rayToRayIntersection(Vector2.Zero, Vector2.One, new Vector2(2, 0), new Vector2(0, 1), out t1, out t2));
            Assert.Equal(2f, t1, 4);
            Assert.Equal(2f, t2, 4);
            Assert.False(BCColissionUtil.rayToRayIntersection(Vector2.Zero, Vector2.UnitX, new Vector2(0, 1), Vector2.UnitX, out t1, out t2));

            Vector2 first, second;
            // From (-3, 0) along +X the ray enters the unit circle at (-1, 0) and leaves at (1,
            // 0), and the nearer point comes first.
            Assert.True(BCColissionUtil.circleRayIntersection(Vector2.Zero, 1, new Vector2(-3, 0), Vector2.UnitX, out first, out second));
            near(new Vector3(-1, 0, 0), new Vector3(first, 0));
            near(new Vector3(1, 0, 0), new Vector3(second, 0));

            // A unit circle sweeping right through a 2 x 2 box passes it; sweeping up beside it does not.
            Assert.Equal(BCColissionUtil.CIRCLE_BOX_TRANSIT, BCColissionUtil.circleBoxIntersection(new Vector2(-5, 0), 1, Vector2.Zero, 2, 2, new Vector2(10, 0)));
            Assert.Equal(BCColissionUtil.CIRCLE_BOX_NOTHING, BCColissionUtil.circleBoxIntersection(new Vector2(-5, 0), 1, Vector2.Zero, 2, 2, new Vector2(0, 10)));
            // The results are bit flags. Starting at (1.5, 0), the circle of radius 1 already
            // overlaps the box and also passes through it, so both flags are set.
            Assert.Equal(BCColissionUtil.CIRCLE_BOX_INITIAL | BCColissionUtil.CIRCLE_BOX_TRANSIT,
                         BCColissionUtil.circleBoxIntersection(new Vector2(1.5f, 0), 1, Vector2.Zero, 2, 2, new Vector2(10, 0)));
        }

        [Fact]
        public void CubeBoundingWrapsAMeshPartAndWidensFlatAxes()
        {
            // The triangle's corners span x -1 to 3 and z -2 to 1, all at y = 0. The mesh moves
            // them 10 along X, to x 9 to 13.
            BCMeshPartBase flat = part(Matrix.CreateTranslation(10, 0, 0),
                new[] { new Vector3(-1, 0, -2), new Vector3(3, 0, 1), new Vector3(0, 0, 0) });
            BCCubeBoundingResolver.instance.resolve(flat, 2);
            // The box still spans -1 to 1 in Y, although the vertices have no height.
            BoundingBox box = ((BCCubeBounding)flat.bounding).getTransformedBounding();
            near(new Vector3(9, -1, -2), box.Min);
            near(new Vector3(13, 1, 1), box.Max);
        }

        // A 20 x 20 floor at y = 0, facing up.
        static BCPooledLinkedList<BCCollisionModelPart> floorWorld()
        {
            BCMeshPartBase floor = part(Matrix.Identity, new[] {
                new Vector3(-10, 0, -10), new Vector3(-10, 0, 10), new Vector3(10, 0, 10),
                new Vector3(-10, 0, -10), new Vector3(10, 0, 10), new Vector3(10, 0, -10) });
            BCPooledLinkedList<BCCollisionModelPart> world = new BCPooledLinkedList<BCCollisionModelPart>();
            world.AddLast(new BCCollisionModelPart(floor));
            return world;
        }

        [Fact]
        public void EllipseSweepsOntoAFloorFaceEdgeAndSlides()
        {
            BCPooledLinkedList<BCCollisionModelPart> world = floorWorld();
            BCBasicNode body = at(Matrix.CreateTranslation(2, 5, -3));
            // Two high, one wide: the bottom is 3 above the floor.
            BCEllipseBounding ellipse = new BCEllipseBounding(new Vector3(1, 2, 1), body, 0.01f);
            bool collided;
            float t = 0;
            Vector3 point;

            // Face: falling 10, it touches after 3.
            ellipse.Intersects(new Vector3(0, -10, 0), world, out collided, ref t, out point);
            Assert.True(collided);
            Assert.Equal(0.3f, t, 3);
            near(new Vector3(2, 0, -3), point);

            // Edge: beside the floor, 0.6 out from its edge x = -10.
            body.transform = Matrix.CreateTranslation(-10.6f, 3, 0);
            // Touching the edge point (-10, 0, 0) needs 0.6² + dy² / 2² = 1, so dy = 1.6. The
            // centre drops from 3 to 1.6, which is 1.4 of the 4, so t = 0.35.
            ellipse.Intersects(new Vector3(0, -4, 0), world, out collided, ref t, out point);
            Assert.True(collided);
            Assert.Equal(0.35f, t, 3);
            near(new Vector3(-10, 0, 0), point);

            // Edge, moving level while overlapping the floor's plane beside it.
            body.transform = Matrix.CreateTranslation(-11.5f, 1, 0);
            // With the centre 1 above the edge, x² + 1² / 2² = 1 gives x ≈ 0.866. The centre must
            // go from -11.5 to about -10.866, which is 0.634 of the 2, so t ≈ 0.317.
            ellipse.Intersects(new Vector3(2, 0, 0), world, out collided, ref t, out point);
            Assert.True(collided);
            Assert.Equal(0.317f, t, 3);
            near(new Vector3(-10, 0, 0), point);

            // Embedded: half of the lower half is under the floor; t tells the depth, negated.
            body.transform = Matrix.CreateTranslation(3, 1, -2);
            // The centre is at y = 1 with Y radius 2, so the bottom is 1 below the floor. In the
            // ellipse's unit space that depth is 1 / 2, reported as t = -0.5.
            ellipse.Intersects(new Vector3(1, 0, 0), world, out collided, ref t, out point);
            Assert.True(collided);
            Assert.Equal(-0.5f, t, 3);
            near(new Vector3(3, 0, -2), point);

            // Slide: falling forward, it stops short of the floor and goes on along it, lifted off.
            body.transform = Matrix.CreateTranslation(2, 5, -3);
            Vector3 velocity = new Vector3(3, -10, 0), slide, normal;
            // Contact comes at 0.3 of the motion, when the centre has moved 0.9 along X, which
            // gives the point (2.9, 0, -3); t comes back as 0.29, short of that. The slide is the
            // remaining motion redirected along the floor. Its length is bounded by 0.7 of the
            // motion, the share left after 0.3.
            ellipse.getPositionAfterMovement(velocity, false, Vector3.Zero, world, out collided, out t, out slide, out normal, out point);
            Assert.True(collided);
            Assert.Equal(0.29f, t, 3);
            near(Vector3.Up, normal);
            near(new Vector3(2.9f, 0, -3), point);
            Assert.True(slide.X > 0 && slide.Y > 0 && slide.Z == 0, "slide " + slide);
            Assert.True(slide.Length() <= 0.7f * velocity.Length() + 0.001f);
        }

        [Fact]
        public void OrientedBoxFromAxesTestsPointsPlanesRaysAndBoxes()
        {
            // Half sizes 2 along world Z, 1 along Y and X, centred at (10, 0, 0).
            BCOrientedCubeBounding box = new BCOrientedCubeBounding(at(Matrix.CreateTranslation(10, 0, 0)),
                Vector3.Zero, new Vector3(0, 0, 2), Vector3.UnitY, -Vector3.UnitX);
            // (10, 0, 1.5) is within the half size 2 along Z, but (11.5, 0, 0) is 1.5 along X,
            // past the half size 1.
            Assert.Equal(ContainmentType.Contains, box.Contains(new Vector3(10, 0, 1.5f)));
            Assert.Equal(ContainmentType.Disjoint, box.Contains(new Vector3(11.5f, 0, 0)));
            // INSIDE means wholly on the negative side of the plane. The box spans z -2 to 2, all
            // below z = 3, while z = 1 cuts through it. With the normal flipped to -Z and D = 3,
            // every point gives 3 - z > 0, so the box is OUTSIDE.
            Assert.Equal(BCBoundingVolume.INSIDE, box.Intersects(new Plane(-Vector3.Forward, -3)));
            Assert.Equal(BCBoundingVolume.INTERSECT, box.Intersects(new Plane(-Vector3.Forward, -1)));
            Assert.Equal(BCBoundingVolume.OUTSIDE, box.Intersects(new Plane(Vector3.Forward, 3)));
            // The ray from z = -10 along +Z meets the face z = -2 after a distance of 8.
            Assert.Equal(8f, box.Intersects(new Ray(new Vector3(10, 0, -10), -Vector3.Forward)).Value, 3);

            // A unit box turned 45 degrees reaches 1.414 towards this one.
            Matrix turned = Matrix.CreateRotationY(MathHelper.PiOver4);
            // Centred 3.2 along Z, its nearest corner reaches 3.2 - 1.414 ≈ 1.79, inside this
            // box's face at z = 2. Centred at 3.5 it stops at about 2.09, short of touching.
            BCBoundingVolume touching = new BCOrientedCubeBounding(at(turned * Matrix.CreateTranslation(10, 0, 3.2f)), Vector3.One);
            BCBoundingVolume apart = new BCOrientedCubeBounding(at(turned * Matrix.CreateTranslation(10, 0, 3.5f)), Vector3.One);
            Assert.True(box.Intersects(touching));
            Assert.False(box.Intersects(apart));
            Assert.Equal(ContainmentType.Intersects, box.Contains(touching));
            // Turned 45 degrees, a half size of 0.5 reaches about 0.707, within the half sizes 1
            // and 2. The sphere at (10, 0, 1) with radius 0.5 ends at z = 1.5. Both are wholly
            // contained.
            Assert.Equal(ContainmentType.Contains, box.Contains(new BCOrientedCubeBounding(at(turned * Matrix.CreateTranslation(10, 0, 0)), new Vector3(0.5f))));
            Assert.Equal(ContainmentType.Contains, box.Contains(new BCSphereBounding(at(Matrix.CreateTranslation(10, 0, 1)), 0.5f)));
        }

        [Fact]
        public void SphereVolumeLeavesOrientedBoxesToTheBoxAndFollowsItsNode()
        {
            BCBasicNode centre = at(Matrix.Identity);
            BCSphereBounding sphere = new BCSphereBounding(centre, 5);
            // A unit box at the centre lies wholly within radius 5 yet is reported as Intersects,
            // and one at x = 20 is Disjoint. A sphere of radius 1 at distance 2 reaches 3 < 5 and
            // is contained.
            Assert.Equal(ContainmentType.Intersects, sphere.Contains(new BCOrientedCubeBounding(at(Matrix.Identity), Vector3.One)));
            Assert.Equal(ContainmentType.Disjoint, sphere.Contains(new BCOrientedCubeBounding(at(Matrix.CreateTranslation(20, 0, 0)), Vector3.One)));
            Assert.Equal(ContainmentType.Contains, sphere.Contains(new BCSphereBounding(at(Matrix.CreateTranslation(2, 0, 0)), 1)));

            // Only the node's position moves it; turning or scaling the node does not.
            centre.transform = Matrix.CreateScale(3) * Matrix.CreateTranslation(0, 10, 0);
            // The radius stays 5 around (0, 10, 0): (0, 14, 0) is 4 away and inside, while (0, 16,
            // 0) is 6 away and outside. The sphere spans y 5 to 15, wholly below y = 20 and cut by
            // y = 12, and a ray up from the origin first meets it at y = 5.
            Assert.Equal(ContainmentType.Contains, sphere.Contains(new Vector3(0, 14, 0)));
            Assert.Equal(ContainmentType.Disjoint, sphere.Contains(new Vector3(0, 16, 0)));
            Assert.Equal(BCBoundingVolume.INSIDE, sphere.Intersects(new Plane(Vector3.Up, -20)));
            Assert.Equal(BCBoundingVolume.INTERSECT, sphere.Intersects(new Plane(Vector3.Up, -12)));
            Assert.Equal(5f, sphere.Intersects(new Ray(new Vector3(0, 0, 0), Vector3.Up)).Value, 3);
        }

        // --- Threading ---

        [Fact]
        public void NestedTaskProgressIsKeptPerThread()
        {
            // Each thread keeps its own task stack. started makes the main thread wait until the
            // loader's task exists, and finish holds the loader until the main thread is done
            // querying it.
            Thread main = Thread.CurrentThread;
            ManualResetEvent started = new ManualResetEvent(false), finish = new ManualResetEvent(false);
            bool foundAfter = true;
            Thread loader = new Thread(() =>
            {
                BCTaskStateManager.addTask("sounds", 1);
                BCTaskStateManager.addCurrentProgress(10);
                started.Set();
                finish.WaitOne();
                BCTaskStateManager.removeCurrentTask();
                float dummy;
                BCTaskStateManager.getOverallProgress(Thread.CurrentThread, out foundAfter, out dummy);
            });
            loader.Start();
            started.WaitOne();

            bool found;
            float progress;
            BCTaskStateManager.addTask("load", 1);
            BCTaskStateManager.addCurrentProgress(20);
            // The half-weight child starts at the parent's 20 and covers 50 of the whole.
            BCTaskStateManager.addTask("textures", 0.5f);
            // addCurrentProgress returns true because a task is open on this thread. Overall
            // progress is 20 + 0.5 · 50 = 45, while current progress reads the child's own 50.
            Assert.True(BCTaskStateManager.addCurrentProgress(50));
            BCTaskStateManager.getOverallProgress(main, out found, out progress);
            Assert.True(found);
            Assert.Equal(45f, progress, 3);
            BCTaskStateManager.getCurrentProgress(main, out found, out progress);
            Assert.Equal(50f, progress, 3);
            Assert.Equal("textures", BCTaskStateManager.getCurrentTaskName(main));

            // The loader's stack is untouched by the main thread's tasks, so it still reports
            // sounds at 10.
            Assert.Equal("sounds", BCTaskStateManager.getCurrentTaskName(loader));
            BCTaskStateManager.getOverallProgress(loader, out found, out progress);
            Assert.Equal(10f, progress, 3);

            // Finishing the child credits the parent with its half.
            BCTaskStateManager.removeCurrentTask();
            BCTaskStateManager.getOverallProgress(main, out found, out progress);
            Assert.Equal(70f, progress, 3);
            // Removing the last task leaves none on the thread: found turns false and overall
            // progress reads 100.
            BCTaskStateManager.removeCurrentTask();
            BCTaskStateManager.getOverallProgress(main, out found, out progress);
            Assert.False(found);
            Assert.Equal(100f, progress);

            finish.Set();
            loader.Join();
            // After its own removeCurrentTask the loader also finds no task. With none left on the
            // main thread, adding progress returns false.
            Assert.False(foundAfter);
            Assert.False(BCTaskStateManager.addCurrentProgress(5));
        }

        // --- Vertices ---

        [Fact]
        public void VertexContainersLayOutAndCopyTheirComponents()
        {
            // Position takes 12 bytes, Normal 16 and each texture coordinate 8, so the offsets run
            // 0, 12, 28, 36 and a vertex is 44 bytes. The fifth name adds no element, and the
            // second texture coordinate keeps usage index 1.
            BCVertexContainer general = BCVertexContainerFactory.buildContainer(
                new[] { "Position", "Normal", "TextureCoordinate", "TextureCoordinate1", "Unknown" });
            VertexElement[] elements = general.getVertexElements();
            Assert.Equal(new short[] { 0, 12, 28, 36 }, Array.ConvertAll(elements, e => e.Offset));
            Assert.Equal(VertexElementUsage.TextureCoordinate, elements[3].VertexElementUsage);
            Assert.Equal(1, elements[3].UsageIndex);
            Assert.Equal(44, general.getVertexSizeInBytes());
            Assert.Equal("TextureCoordinate1", general.getVertexUsages()[3].getName());

            general.init(2);
            // The first vertex sets only its position. The second sets all four components, with
            // the normal as four floats filling its 16 bytes.
            general.addVertex(position(1, 2, 3));
            general.addVertex(new[] {
                BCVertexComponent.init(BCVertexUsage.POSITION, 4, 5, 6),
                BCVertexComponent.init(BCVertexUsage.NORMAL, new float[] { 0, 1, 0, 0 }),
                BCVertexComponent.init(BCVertexUsage.TEXTURE, 0.25f, 0.75f),
                BCVertexComponent.init(general.getVertexUsages()[3], 0.5f, 0.5f) });
            // The component can be looked up with the container's own usage object or with the one
            // the factory returns for the same name.
            Assert.Equal(new float[] { 0.5f, 0.5f }, general.getVertexComponent(1, general.getVertexUsages()[3]));
            Assert.Equal(new float[] { 0.5f, 0.5f }, general.getVertexComponent(1, BCVertexContainerFactory.getUsage("TextureCoordinate1")));

            // The typed container has the same layout but for the second texture coordinate.
            BCVertexContainer typed = new BCVertexPosNorTexContainer();
            Assert.Equal(36, typed.getVertexSizeInBytes());
            Assert.Equal(new short[] { 0, 12, 28 }, Array.ConvertAll(typed.getVertexElements(), e => e.Offset));
            // Copying keeps position, normal and the first texture coordinate of both vertices,
            // since the typed container has no slot for the second texture coordinate.
            BCVertexUtil.copy(general, typed);
            Assert.Equal(2, typed.getSize());
            Assert.Equal(new float[] { 1, 2, 3 }, typed.getVertexComponent(0, BCVertexUsage.POSITION));
            Assert.Equal(new float[] { 4, 5, 6 }, typed.getVertexComponent(1, BCVertexUsage.POSITION));
            Assert.Equal(new float[] { 0.25f, 0.75f }, typed.getVertexComponent(1, BCVertexUsage.TEXTURE));
            Assert.Equal(1f, typed.getVertexComponent(1, BCVertexUsage.NORMAL)[1]);
        }

        [Fact]
        public void ColourVerticesKeepTheirColourWhenCopied()
        {
            BCVertexPosColorContainer source = new BCVertexPosColorContainer(), copy = new BCVertexPosColorContainer();
            source.init(1);
            // Colour is given as four floats from 0 to 1 and stored as bytes: 0.5 · 255 = 127.5
            // comes out as 127.
            source.addVertex(new[] {
                BCVertexComponent.init(BCVertexUsage.POSITION, 1, 2, 3),
                BCVertexComponent.init(BCVertexUsage.COLOR, new float[] { 1, 0.5f, 0, 1 }) });
            BCVertexUtil.copy(source, copy);
            VertexPosColor vertex = ((VertexPosColor[])copy.getVertices())[0];
            Assert.Equal(new Color(255, 127, 0, 255), vertex.color);
            Assert.Equal(new Vector3(1, 2, 3), vertex.pos);
            // setVertexComponent replaces the colour of vertex 0 in place, and the container's
            // vertices show the new value.
            copy.setVertexComponent(0, BCVertexComponent.init(BCVertexUsage.COLOR, new float[] { 0, 1, 0, 1 }));
            Assert.Equal(new Color(0, 255, 0, 255), ((VertexPosColor[])copy.getVertices())[0].color);
        }

        [Fact]
        public void TriangleHelpersGiveWeightsAndInsideness()
        {
            Vector3 a = Vector3.Zero, b = new Vector3(4, 0, 0), c = new Vector3(0, 4, 0), p = new Vector3(1, 2, 0), uvw;
            // For p = (1, 2, 0) in the triangle (0, 0, 0), (4, 0, 0), (0, 4, 0), the weight of b
            // is x / 4 = 0.25, the weight of c is y / 4 = 0.5, and a takes the remaining 0.25.
            BCVertexUtil.barycentric(ref a, ref b, ref c, ref p, out uvw);
            near(new Vector3(0.25f, 0.25f, 0.5f), uvw);
            Assert.True(BCVertexUtil.pointInTriangle(a, b, c, p));
            // A point on edge ab counts as inside, while (3, 3, 0) lies past the edge x + y = 4.
            Assert.True(BCVertexUtil.pointInTriangle(a, b, c, new Vector3(2, 0, 0)));
            Assert.False(BCVertexUtil.pointInTriangle(a, b, c, new Vector3(3, 3, 0)));

            float? distance;
            Vector3? hit;
            // The triangle lies in z = 0, so the ray from z = 5 heading along -Z hits it at (1, 1,
            // 0) after a distance of 5.
            BCVertexUtil.projectToTrianglePlane(a, b, c, new Ray(new Vector3(1, 1, 5), Vector3.Forward), out distance, out hit);
            Assert.Equal(5f, distance.Value, 4);
            near(new Vector3(1, 1, 0), hit.Value);
        }
    }
}

namespace SyveVelTests
{
    public class EffectsTests
    {
        /// <summary>
        /// Folder of the test assembly with a trailing slash. Test data, the program's Config and
        /// generated effects are read and written under it.
        /// </summary>
        static readonly string output = Path.GetDirectoryName(typeof(EffectsTests).Assembly.Location) + "/";

        /// <summary>
        /// Starts as Game1.LoadContent does: the program's Config through the initialization manager. Its
        /// folders resolve against the current directory, kept at the test output.
        /// </summary>
        static void startProgram()
        {
            Directory.SetCurrentDirectory(output);
            ProgramFolder.use("Starter");
            BCInitializationManager.initialize(new ContentManager(new GameServiceContainer()));
            AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", output);
        }

        /// <summary>
        /// Starts the program, then composes from the test's own registry and headers (Data/Effects). The
        /// generated folders are the shipped ones or ones under the test output; both lie in the test output.
        /// </summary>
        static void startWithTestHeaders(bool shippedFolders)
        {
            startProgram();
            // The program's composition config is kept so that its generated folders can be reused
            // when shippedFolders is true.
            BCPropertyScript shipped = BCGlobalInfo.instance.effectCompositionConfig;
            // The registry that maps aliases to functions is replaced with the test's own, loaded
            // from the test data.
            BCEffectFeeder.effectRegistry = new ContentManager(new GameServiceContainer()).Load<BCEffectRegistry>("Data/Effects/registry");
            BCPropertyScript config = new BCPropertyScript();
            config.setValue("common-headers-folder", output + "Data/Effects/");
            config.setValue("generated-effects-folder", shippedFolders ? shipped.getString("generated-effects-folder") : output + "Effects/Generated/");
            config.setValue("generated-headers-folder", shippedFolders ? shipped.getString("generated-headers-folder") : output + "Effects/Generated/Include/");
            if (Directory.Exists(config.getString("generated-effects-folder")))
            {
                Directory.Delete(config.getString("generated-effects-folder"), true);  // no header of an earlier run
            }
            // In the test's own layout the header folder lies inside the generated folder, so this
            // recreates both after the delete.
            Directory.CreateDirectory(config.getString("generated-headers-folder"));
            // From here the composer reads these folders through the global config, and every
            // later compose in the same test uses them.
            BCGlobalInfo.instance.effectCompositionConfig = config;
        }

        static string generated(string file)
        {
            // Paths are relative to the generated-effects folder, such as Include/Buffer32.fxh for
            // a generated header.
            return File.ReadAllText(BCGlobalInfo.instance.effectCompositionConfig.getString("generated-effects-folder") + file);
        }

        /// <summary>Composes the effect source as the composer's callers do: each function reads its header, then the engine writes name.fx.</summary>
        static string compose(string name, params BCFunction[] functions)
        {
            foreach (BCFunction function in functions)
            {
                function.init();
            }
            BCEffectEngine.createFile(functions, new FXComposerParamAdapter(), name);
            return generated(name + ".fx");
        }

        [Fact]
        public void RegistryFromTheProgramsConfigHandsOutEachFeedersFunctions()
        {
            startProgram();

            // Only startProgram has run, so these functions come from the program's own registry.
            // Each feeder resolves an alias to a function whose header path ends in that alias.
            BCFunction sprite = new BCTextureFeeder().getFunction("Shader.Texture.Sprite");
            BCFunction normal = new BCInstancedTransformFeeder().getFunction("Actuator.InstancedTransformNormal");
            Assert.Equal("Shader.Texture.Sprite", sprite.alias);
            Assert.EndsWith("/Shader.Texture.Sprite.fxh", sprite.bcEffectHeader);
            Assert.Equal("Actuator.InstancedTransformNormal", normal.alias);
            Assert.EndsWith("/Actuator.InstancedTransformNormal.fxh", normal.bcEffectHeader);
        }

        [Fact]
        public void ParameterSignaturesGiveNameTypeSemanticAndMatrices()
        {
            // A signature in $(...) appends its first part to the name, gives the type, and turns
            // the number into the TEXCOORD_2 semantic. pos_w and pos_wvp come out as float4 and
            // record the global matrix each needs, and pos_wvp and color_out get POSITION0 and
            // COLOR0.
            BCParam detail = BCParam.getParam("tex_a$(detail|float3|2)");
            BCParam world = BCParam.getParam("pos_w");
            BCParam projected = BCParam.getParam("pos_wvp");
            Assert.Equal(new[] { "tex_a_detail", "float3", "TEXCOORD_2" }, new[] { detail.name, detail.type, detail.use });
            Assert.Equal(new[] { "pos_w", "float4" }, new[] { world.name, world.type });
            Assert.Equal(new[] { BCGlobalInfo.WORLD_INDEX }, world.resolver.usedMatrixes);
            Assert.Equal(new[] { "pos_wvp", "float4", "POSITION0" }, new[] { projected.name, projected.type, projected.use });
            Assert.Equal(new[] { BCGlobalInfo.WORLD_VIEW_PROJECTION_INDEX }, projected.resolver.usedMatrixes);
            Assert.Equal("COLOR0", BCParam.getParam("color_out").use);
        }

        [Fact]
        public void HeaderParsingReadsAliasIncludeAndEachFunctionsParameters()
        {
            startWithTestHeaders(false);
            // The alias asked for and the one the header declares differ, and after init the
            // function carries the header's alias.
            BCFunction function = new BCColorSet().getFunction("Test.Parse");
            function.init();

            Assert.Equal("Test.Parsed", function.alias);
            Assert.Equal("#include <Parse.fxh>", function.include);
            // Parameters are sorted for each shader function into inout, in and out lists, and the
            // pixel function here has no inout parameter.
            Assert.Equal("displace", function.vsComponent.name);
            Assert.Equal(new[] { "pos_o" }, function.vsComponent.inoutParams.Select(p => p.name));
            Assert.Equal(new[] { "nor_o", "tex_o" }, function.vsComponent.inParams.Select(p => p.name));
            Assert.Equal(new[] { "pos_w", "nor_w" }, function.vsComponent.outParams.Select(p => p.name));
            Assert.Equal("shade", function.psComponent.name);
            Assert.Equal(new[] { "nor_w" }, function.psComponent.inParams.Select(p => p.name));
            Assert.Equal(new[] { "color_out" }, function.psComponent.outParams.Select(p => p.name));
            Assert.Empty(function.psComponent.inoutParams);
        }

        [Fact]
        public void DescriptorOfTheStoreRoundTripsThroughItsFunctions()
        {
            startProgram();
            // Functions are joined by &, and each carries its alias, a $ and its arguments, which
            // may be empty.
            const string descriptor = "Actuator.Skinned.SkinnedMeshTexturedInstanced$40&Actuator.InstancedTransform$20&Shader.ColorSet$&Shader.Light.Ambient$&Shader.Light.Classic.PixelDirectionLight$&Shader.Texture.Texture$tex[LLL0WW0xffffffff]";

            BCFunction[] functions = BCFunction.getFunctionsFromDescriptor(descriptor);
            Effect effect;
            // The first argument is null, and the effect is still created from the descriptor's
            // functions.
            BCEffectEngine.createEffect(null, functions, new FXComposerParamAdapter(), out effect);

            Assert.IsType<BCInstancedTransformFeeder>(functions[1].asociatedFeeder);
            Assert.IsType<BCTextureFeeder>(functions[5].asociatedFeeder);
            // Each function rebuilds its own part of the descriptor, so joining them reproduces
            // the input exactly.
            Assert.Equal(descriptor, string.Join("&", functions.Select(f => f.generateDescription())));
            Assert.NotNull(effect);

            // Missing descriptors are listed for the store, also one that ends a longer one listed before.
            BCGlobalInfo.instance.effetContentException = "";
            BCEffectEngine.createEffect(null, BCFunction.getFunctionsFromDescriptor("Shader.Light.Ambient$&Shader.ColorSet$"), new FXComposerParamAdapter(), out effect);
            BCEffectEngine.createEffect(null, BCFunction.getFunctionsFromDescriptor("Shader.ColorSet$"), new FXComposerParamAdapter(), out effect);
            // Missing descriptors gather in a newline-separated global string. Both global fields
            // are reset before the assertion so later tests start without them.
            string missing = BCGlobalInfo.instance.effetContentException;
            BCGlobalInfo.instance.effetContentException = "";
            BCGlobalInfo.instance.gatheringEffectDescriptors = false;
            Assert.Equal(new[] { "Shader.Light.Ambient$&Shader.ColorSet$", "Shader.ColorSet$" }, missing.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void GeneratedHeadersAreIncludedFromWhereTheProgramsConfigWritesThem()
        {
            startWithTestHeaders(true);

            // With the program's own generated folders the include is written relative, as
            // ./Include/. The buffer size 32 given to the feeder names the header and sizes its
            // transforms array.
            string source = compose("buffer", new BCInstancedTransformFeeder(32).getFunction("Test.Buffer"));

            Assert.Contains("#include <./Include/Buffer32.fxh>", source);
            Assert.Contains("uniform extern float4x4 transforms[32];", generated("Include/Buffer32.fxh"));
        }

        [Fact]
        public void RepeatedHeaderWithoutAPrefixerIsReadWhereItIs()
        {
            startWithTestHeaders(false);
            // The include keeps the header's own name rather than pointing at a copy under
            // ./Include/, and the pixel function writes into output.color_out.
            string source = compose("ambient", new BCAmbientLight().getFunction("Test.Light"));

            Assert.Contains("#include <Light.fxh>", source);
            Assert.Contains("\tambient(output.color_out);", source);
        }

        [Fact]
        public void AnisotropicSamplersWriteTheirLevel()
        {
            startWithTestHeaders(false);
            BCTextureFeeder texture = new BCTextureFeeder();
            // Each sampler gets its own generated header, included from the source, whose sampler
            // state carries the anisotropy level the test expects.
            texture.addSampler("diffuse", new BCSampler("AAL8WW0xffffffff"));
            BCInstancedMultiTextureFeeder multi = new BCInstancedMultiTextureFeeder(new BCSampler("ALP4CC0xffffffff"));

            string source = compose("anisotropic", texture.getFunction("Test.Tex"), multi.getFunction("Test.Multi"));

            Assert.Contains("#include <./Include/TexdiffuseAAL8WW.fxh>", source);
            Assert.Contains("    MaxAnisotropy=8;", generated("Include/TexdiffuseAAL8WW.fxh"));
            Assert.Contains("#include <./Include/MultiALP4CC.fxh>", source);
            Assert.Contains("    MaxAnisotropy=4;", generated("Include/MultiALP4CC.fxh"));
        }

        [Fact]
        public void RemovableBlocksAndInlineMarkersGoWhenTheirPartsAreOff()
        {
            startWithTestHeaders(false);
            BCMultiLightParameterSetter lights = new BCMultiLightParameterSetter(new[] { "0" }, false, false);

            string source = compose("lights", lights.getFunction("Test.Lights"));
            string header = generated("Include/Lightsdiffspot.fxh");

            Assert.Contains("#include <./Include/Lightsdiffspot.fxh>", source);
            Assert.Contains("    float4 lit = lightAmbient /**/;", header);
            Assert.Contains("    lit += lightSpecular;", header);
            Assert.DoesNotContain("lit *= lightSpot;", header);
        }

        [Fact]
        public void ComposedSourceOutputsThePixelFunctionsInoutParameters()
        {
            startWithTestHeaders(false);
            // A trailing carriage return is trimmed from each line, so the checks hold for either
            // line ending.
            string[] source = compose("color", new BCColorSet().getFunction("Test.Color")).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

            // The source opens with the world-view-projection uniform, then the function's
            // include. The pixel output struct holds only color_out with COLOR0, and the last
            // non-empty line is the technique compiling vs and ps for shader model 3.
            Assert.Equal("uniform extern float4x4 worldViewProjection: WorldViewProjection < string UIWidget=\"None\"; >;", source[0]);
            Assert.Equal("#include <Color.fxh>", source[1]);
            int ps = Array.IndexOf(source, "struct PS_OUTPUT {");
            Assert.Equal(new[] { "\tfloat4 color_out : COLOR0;", "};" }, source.Skip(ps + 1).Take(2));
            Assert.Contains("\tproject(input.pos_o, output.pos_wvp);", source);
            Assert.Contains("\tsetColor(output.color_out);", source);
            Assert.Equal("technique Default { pass P0 { VertexShader = compile vs_3_0 vs(); PixelShader = compile ps_3_0 ps(); } }", source.Last(l => l.Length > 0));
        }
    }
}
