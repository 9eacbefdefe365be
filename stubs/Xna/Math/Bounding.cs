// Stand-in for XNA Framework 3.1: planes, rays and bounding volumes (skeleton; filled in by the math part).
namespace Microsoft.Xna.Framework
{
    public enum ContainmentType { Disjoint, Contains, Intersects }
    public enum PlaneIntersectionType { Front, Back, Intersecting }

    public struct Plane
    {
        public Vector3 Normal;
        public float D;
        public Plane(Vector3 normal, float d) { Normal = normal; D = d; }
    }

    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;
        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }
    }

    public struct BoundingBox
    {
        public Vector3 Min;
        public Vector3 Max;
        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }
    }

    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }
    }

    public class BoundingFrustum
    {
        public BoundingFrustum(Matrix value) { }
    }
}
