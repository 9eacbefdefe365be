// Stand-in for XNA Framework 3.1: planes, rays and bounding volumes, with XNA's tests and tolerances.
using System;
using System.Runtime.CompilerServices;
using NPlane = System.Numerics.Plane;

namespace Microsoft.Xna.Framework
{
    public enum ContainmentType { Disjoint, Contains, Intersects }
    public enum PlaneIntersectionType { Front, Back, Intersecting }

    public struct Plane
    {
        public Vector3 Normal;
        public float D;
        public Plane(Vector3 normal, float d) { Normal = normal; D = d; }
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3) { this = From(NPlane.CreateFromVertices(point1.N, point2.N, point3.N)); }

        internal NPlane N { get { return Unsafe.BitCast<Plane, NPlane>(this); } }
        internal static Plane From(NPlane p) { return Unsafe.BitCast<NPlane, Plane>(p); }

        public void Normalize() { this = From(NPlane.Normalize(N)); }
        public static Plane Transform(Plane plane, Matrix matrix) { return From(NPlane.Transform(plane.N, matrix.N)); }
        public float DotCoordinate(Vector3 value) { return Vector3.Dot(Normal, value) + D; }
    }

    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;
        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }

        public float? Intersects(Plane plane)
        {
            float den = Vector3.Dot(plane.Normal, Direction);
            if (Math.Abs(den) < 1e-5f) return null;
            float t = (-plane.D - Vector3.Dot(plane.Normal, Position)) / den;
            if (t < 0f) { if (t < -1e-5f) return null; t = 0f; }
            return t;
        }
    }

    /// <summary>
    /// XNA's BoundingBox also has GetCorners, CreateFromPoints, CreateMerged, CreateFromSphere and
    /// tests against a frustum; this stub has none of them.
    /// </summary>
    public struct BoundingBox
    {
        public Vector3 Min;
        public Vector3 Max;
        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }

        internal Vector3 Clamp(Vector3 p) { return Vector3.From(System.Numerics.Vector3.Clamp(p.N, Min.N, Max.N)); }

        public ContainmentType Contains(Vector3 point)
        {
            return Min.X <= point.X && point.X <= Max.X && Min.Y <= point.Y && point.Y <= Max.Y && Min.Z <= point.Z && point.Z <= Max.Z
                ? ContainmentType.Contains : ContainmentType.Disjoint;
        }
        public ContainmentType Contains(BoundingBox box)
        {
            if (!Intersects(box)) return ContainmentType.Disjoint;
            return Contains(box.Min) == ContainmentType.Contains && Contains(box.Max) == ContainmentType.Contains
                ? ContainmentType.Contains : ContainmentType.Intersects;
        }
        public ContainmentType Contains(BoundingSphere sphere)
        {
            if (!Intersects(sphere)) return ContainmentType.Disjoint;
            Vector3 r = new Vector3(sphere.Radius);
            return Contains(sphere.Center - r) == ContainmentType.Contains && Contains(sphere.Center + r) == ContainmentType.Contains
                ? ContainmentType.Contains : ContainmentType.Intersects;
        }
        public bool Intersects(BoundingBox box)
        {
            return Max.X >= box.Min.X && Min.X <= box.Max.X && Max.Y >= box.Min.Y && Min.Y <= box.Max.Y && Max.Z >= box.Min.Z && Min.Z <= box.Max.Z;
        }
        public bool Intersects(BoundingSphere sphere) { return Vector3.DistanceSquared(Clamp(sphere.Center), sphere.Center) <= sphere.Radius * sphere.Radius; }
        public PlaneIntersectionType Intersects(Plane plane)
        {
            Vector3 n = plane.Normal;
            Vector3 pos = new Vector3(n.X >= 0f ? Max.X : Min.X, n.Y >= 0f ? Max.Y : Min.Y, n.Z >= 0f ? Max.Z : Min.Z);
            Vector3 neg = new Vector3(n.X >= 0f ? Min.X : Max.X, n.Y >= 0f ? Min.Y : Max.Y, n.Z >= 0f ? Min.Z : Max.Z);
            if (plane.DotCoordinate(neg) > 0f) return PlaneIntersectionType.Front;
            if (plane.DotCoordinate(pos) < 0f) return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }
        public float? Intersects(Ray ray)
        {
            // Slab test; a ray starting inside gives 0.
            float near = 0f, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float p = ray.Position.N[i], d = ray.Direction.N[i], lo = Min.N[i], hi = Max.N[i];
                if (Math.Abs(d) < 1e-6f) { if (p < lo || p > hi) return null; continue; }
                float t1 = (lo - p) / d, t2 = (hi - p) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                near = Math.Max(near, t1); far = Math.Min(far, t2);
                if (near > far) return null;
            }
            return near;
        }
    }

    /// <summary>
    /// XNA's BoundingSphere also has Transform, CreateFromPoints, CreateMerged and
    /// CreateFromBoundingBox; this stub has none of them.
    /// </summary>
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }

        public ContainmentType Contains(Vector3 point)
        {
            return Vector3.DistanceSquared(point, Center) <= Radius * Radius ? ContainmentType.Contains : ContainmentType.Disjoint;
        }
        public ContainmentType Contains(BoundingSphere sphere)
        {
            float d = Vector3.Distance(Center, sphere.Center);
            if (Radius + sphere.Radius < d) return ContainmentType.Disjoint;
            return Radius - sphere.Radius < d ? ContainmentType.Intersects : ContainmentType.Contains;
        }
        public ContainmentType Contains(BoundingBox box)
        {
            if (!Intersects(box)) return ContainmentType.Disjoint;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? box.Min.X : box.Max.X, (i & 2) == 0 ? box.Min.Y : box.Max.Y, (i & 4) == 0 ? box.Min.Z : box.Max.Z);
                if (Contains(corner) == ContainmentType.Disjoint) return ContainmentType.Intersects;
            }
            return ContainmentType.Contains;
        }
        public bool Intersects(BoundingBox box) { return box.Intersects(this); }
        public bool Intersects(BoundingSphere sphere)
        {
            float r = Radius + sphere.Radius;
            return Vector3.DistanceSquared(Center, sphere.Center) <= r * r;
        }
        public PlaneIntersectionType Intersects(Plane plane)
        {
            float d = plane.DotCoordinate(Center);
            return d > Radius ? PlaneIntersectionType.Front : d < -Radius ? PlaneIntersectionType.Back : PlaneIntersectionType.Intersecting;
        }
        public float? Intersects(Ray ray)
        {
            Vector3 diff = Center - ray.Position;
            float lenSq = diff.LengthSquared(), r2 = Radius * Radius;
            if (lenSq <= r2) return 0f;
            float proj = Vector3.Dot(ray.Direction, diff);
            if (proj < 0f) return null;
            float dist2 = lenSq - proj * proj;
            if (dist2 > r2) return null;
            return proj - MathF.Sqrt(r2 - dist2);
        }
    }

    public class BoundingFrustum
    {
        /// <summary>
        /// XNA exposes this matrix as a settable Matrix property and builds the Near, Far and side
        /// planes and the Contains and Intersects tests from it; this stub keeps the matrix private
        /// and offers only GetCorners.
        /// </summary>
        private Matrix matrix;
        public BoundingFrustum(Matrix value) { matrix = value; }

        /// <summary>Near corners (top-left, top-right, bottom-right, bottom-left), then the far ones, as in XNA.</summary>
        public Vector3[] GetCorners()
        {
            Matrix inv = Matrix.Invert(matrix);
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                int c = i & 3;
                Vector4 v = Vector4.Transform(new Vector4(c == 0 || c == 3 ? -1f : 1f, c < 2 ? 1f : -1f, i < 4 ? 0f : 1f, 1f), inv);
                corners[i] = new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
            }
            return corners;
        }
    }
}
