/*
 * Static helpers that copy vertex containers, convert XNA vectors and colors to and from float
 * arrays, and do small geometry tasks: line intersection, ray-plane projection, barycentric
 * coordinates and a point-in-triangle test.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
	public class BCVertexUtil
	{
		public static void copy (BCVertexContainer holder, BCVertexContainer destination)
		{
			// Sizes the destination and then appends each vertex through addVertex, which relies
			// on the destination's append cursor writing from slot 0.
			destination.init (holder.getSize ());
			for (int i=0; i<holder.getSize(); i++) {
				destination.addVertex (holder.getVertex (i));
			}
		}

		public static float[] toFloatArray (short[] data)
		{
			float[] ret = new float[4];
			ret [0] = data [0];
			ret [1] = data [1];
			ret [2] = data [2];
			ret [3] = data [3];
			return ret;
		}

		public static float[] toFloatArray (Vector4 data)
		{
			float[] ret = new float[4];
			ret [0] = data.X;
			ret [1] = data.Y;
			ret [2] = data.Z;
			ret [3] = data.W;
			return ret;
		}

		public static float[] toFloatArray (Vector3 data)
		{
			float[] ret = new float[3];
			ret [0] = data.X;
			ret [1] = data.Y;
			ret [2] = data.Z;
			return ret;
		}

		public static float[] toFloatArray (Vector2 data)
		{
			float[] ret = new float[2];
			ret [0] = data.X;
			ret [1] = data.Y;
			return ret;
		}

		/// <summary>
		/// Channels stay byte values from 0 to 255 and are not scaled to 0..1.
		/// </summary>
		public static float[] toFloatArray (Color data)
		{
			float[] ret = new float[4];
			ret [0] = data.R;
			ret [1] = data.G;
			ret [2] = data.B;
			ret [3] = data.A;
			return ret;
		}

		public static void setComponents (ref Vector4 vector, float[] data)
		{
			// Shorter arrays leave the remaining components untouched, and extra entries are
			// ignored.
			if (data.Length > 0)
				vector.X = data [0];
			if (data.Length > 1)
				vector.Y = data [1];
			if (data.Length > 2)
				vector.Z = data [2];
			if (data.Length > 3)
				vector.W = data [3];
		}

		public static void setComponents (ref Vector3 vector, float[] data)
		{
			if (data.Length > 0)
				vector.X = data [0];
			if (data.Length > 1)
				vector.Y = data [1];
			if (data.Length > 2)
				vector.Z = data [2];
		}

		public static void setComponents (ref Vector2 vector, float[] data)
		{
			if (data.Length > 0)
				vector.X = data [0];
			if (data.Length > 1)
				vector.Y = data [1];
		}

		public static Vector3 constructVector3 (float[] array)
		{
			return new Vector3 (array [0], array [1], array [2]);
		}

		public static Vector2 constructVector2 (float[] array)
		{
			return new Vector2 (array [0], array [1]);
		}

		/// <summary>
		/// Intersects lines p0 + s*d0 and p1 + t*d1. It solves for t along the second line as q /
		/// denom and passes both divisors through epsilonize first. Example: p0 (0,0), d0 (1,1), p1
		/// (2,0), d1 (0,1) gives q = 2, denom = 1, t1 = 2, so (2,2).
		/// </summary>
		public static Vector2 intersect (Vector2 p0, Vector2 d0, Vector2 p1, Vector2 d1)
		{
			d0.Y = BCMathUtil.epsilonize (d0.Y);
			float q = p1.X - p0.X - d0.X * ((p1.Y - p0.Y) / d0.Y);
			float denom = (d0.X * d1.Y / d0.Y) - d1.X;
			denom = BCMathUtil.epsilonize (denom);
			float t1 = q / denom;
			return new Vector2 (p1.X + d1.X * t1, p1.Y + d1.Y * t1);
		}

		public static void projectToTrianglePlane (Vector3 a, Vector3 b, Vector3 c, Ray r, out float? distance, out Nullable<Vector3> p)
		{
			Plane plane = new Plane (a, b, c);
			// Ray.Intersects returns null when the ray misses the plane, and then p is null too.
			distance = r.Intersects (plane);
			if (distance.HasValue) {
				p = r.Position + r.Direction * distance.Value;
			} else
				p = null;
		}

		/// <summary>
		/// Solves for p's weights relative to the triangle's edge vectors. uvw.X weights a, uvw.Y
		/// weights b and uvw.Z weights c, and the three sum to 1. A degenerate triangle makes the
		/// denominator zero.
		/// </summary>
		public static void barycentric (ref Vector3 a, ref Vector3 b, ref Vector3 c, ref Vector3 p, out Vector3 uvw)
		{
			uvw = Vector3.Zero;

			Vector3 m0 = b - a;
			Vector3 m1 = c - a;
			Vector3 m2 = p - a;

			float d00 = Vector3.Dot (m0, m0);
			float d01 = Vector3.Dot (m0, m1);
			float d11 = Vector3.Dot (m1, m1);
			float d20 = Vector3.Dot (m2, m0);
			float d21 = Vector3.Dot (m2, m1);
			float denominator = d00 * d11 - d01 * d01;
			uvw.Y = (d11 * d20 - d01 * d21) / denominator;
			uvw.Z = (d00 * d21 - d01 * d20) / denominator;
			uvw.X = 1f - uvw.Y - uvw.Z;
		}

		public static bool pointInTriangle (Vector3 a, Vector3 b, Vector3 c, Vector3 p)
		{
			// With p moved to the origin, the cross products are the normals of triangles pbc, pca
			// and pab. The point is inside when all three face the same way, and only a negative
			// dot rejects it, so points on an edge count as inside.
			a -= p;
			b -= p;
			c -= p;
     
			Vector3 u = Vector3.Cross (b, c);
			Vector3 v = Vector3.Cross (c, a);
     
			if (Vector3.Dot (u, v) < 0f)
				return false;
     
			Vector3 w = Vector3.Cross (a, b);
     
			if (Vector3.Dot (u, w) < 0f)
				return false;
         
			return true;
		}
	}
}
