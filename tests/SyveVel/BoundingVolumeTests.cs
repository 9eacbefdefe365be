using Microsoft.Xna.Framework;
using SyveVel.Common;
using SyveVel.Common.Bounding;
using SyveVel.Common.Bounding.Cube;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Common.Bounding.Sphere;
using Xunit;

namespace Tests.SyveVel
{
    public class BoundingVolumeTests
    {
        static BCCubeBounding cube(float min, float max)
        {
            return new BCCubeBounding(new Vector3(min), new Vector3(max), null);
        }

        static BCNode at(Matrix transform)
        {
            BCBasicNode node = new BCBasicNode();
            node.transform = transform;
            return node;
        }

        [Fact]
        public void ContainsAndIntersectsBetweenSphereOrientedBoxAndCube()
        {
            BCBoundingVolume big = cube(-3, 3);
            BCBoundingVolume sphere = new BCSphereBounding(at(Matrix.Identity), 1);
            Assert.Equal(ContainmentType.Contains, big.Contains(sphere));
            Assert.Equal(ContainmentType.Intersects, sphere.Contains(big));
            Assert.Equal(ContainmentType.Contains, sphere.Contains(cube(-0.1f, 0.1f)));
            Assert.False(sphere.Intersects(cube(5, 6)));

            // A unit box turned 45 degrees about Y reaches x = 1.414 along its diagonal.
            BCBoundingVolume obb = new BCOrientedCubeBounding(at(Matrix.CreateRotationY(MathHelper.PiOver4)), Vector3.One);
            BCBoundingVolume nearBox = new BCCubeBounding(new Vector3(1.2f, -0.5f, -0.5f), new Vector3(2, 0.5f, 0.5f), null);
            BCBoundingVolume farBox = new BCCubeBounding(new Vector3(1.5f, -0.5f, -0.5f), new Vector3(2, 0.5f, 0.5f), null);
            Assert.True(nearBox.Intersects(obb));
            Assert.True(obb.Intersects(nearBox));
            Assert.False(farBox.Intersects(obb));
            Assert.Equal(ContainmentType.Contains, cube(-2, 2).Contains(obb));
            Assert.Equal(ContainmentType.Intersects, cube(-1.2f, 1.2f).Contains(obb));
            Assert.Equal(ContainmentType.Contains, obb.Contains(cube(-0.5f, 0.5f)));
        }

        [Fact]
        public void CubeFollowsItsParentAndCullsByPlaneSide()
        {
            // The readers pass max before min; the box is the same either way.
            BCCubeBounding moved = new BCCubeBounding(Vector3.One, -Vector3.One, at(Matrix.CreateTranslation(10, 0, 0)));
            Assert.Equal(new Vector3(9, -1, -1), moved.getTransformedBounding().Min);
            Assert.Equal(ContainmentType.Contains, moved.Contains(new Vector3(10.5f, 0, 0)));

            // Planes face out of the volume they bound: the front side is outside.
            Plane[] planes = { new Plane(Vector3.UnitX, -5) };
            Assert.True(moved.outside(planes));
            Assert.False(cube(-1, 1).outside(planes));
            Assert.Equal(BCBoundingVolume.INTERSECT, cube(4, 6).Intersects(planes[0]));
        }
    }
}
