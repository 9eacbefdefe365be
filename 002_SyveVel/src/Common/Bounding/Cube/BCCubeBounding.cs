using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common.Bounding.Ellipse;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Common.Bounding.Sphere;
using SyveVel.Common.Vertex;
using SyveVel.Environment.Mesh;
using SyveVel.Util.Procedural;

namespace SyveVel.Common.Bounding.Cube
{
	/// <summary>
	/// Axis-aligned box volume. The box is given in the parent's space; the world box is the
	/// axis-aligned box around its eight transformed corners. With no parent the box is used as
	/// it is, so worker may be moved directly.
	/// </summary>
	public class BCCubeBounding : BCDrawableBounding
	{
		private BoundingBox original;
		/// <summary>
		/// Last world box computed; with no parent it is the box itself.
		/// </summary>
		public BoundingBox worker;
		private BCMesh cubeMesh;

		/// <summary>
		/// The two corners may come in either order (the content readers pass max first); each
		/// axis takes the smaller value as min.
		/// </summary>
		public BCCubeBounding(Vector3 min, Vector3 max, BCNode parent) : base(BoundingInt.CUBE, parent)
		{
			original = new BoundingBox(min, min);
			widen(ref original, max);
			worker = original;
		}

		public BoundingBox getTransformedBounding()
		{
			if (parentNode == null)
			{
				return worker;
			}

			Matrix transform = parentNode.getTransform();
			Vector3 corner = Vector3.Transform(original.Min, transform);
			worker.Min = corner;
			worker.Max = corner;
			for (int i = 1; i < 8; i++)
			{
				corner.X = (i & 1) == 0 ? original.Min.X : original.Max.X;
				corner.Y = (i & 2) == 0 ? original.Min.Y : original.Max.Y;
				corner.Z = (i & 4) == 0 ? original.Min.Z : original.Max.Z;
				widen(ref worker, Vector3.Transform(corner, transform));
			}
			return worker;
		}

		/// <summary>
		/// Grows the box on each axis just enough to hold the point.
		/// </summary>
		public static void widen(ref BoundingBox box, Vector3 point)
		{
			box.Min.X = Math.Min(box.Min.X, point.X);
			box.Min.Y = Math.Min(box.Min.Y, point.Y);
			box.Min.Z = Math.Min(box.Min.Z, point.Z);
			box.Max.X = Math.Max(box.Max.X, point.X);
			box.Max.Y = Math.Max(box.Max.Y, point.Y);
			box.Max.Z = Math.Max(box.Max.Z, point.Z);
		}

		/// <summary>
		/// True only when the ellipse's enclosing box lies wholly inside this box.
		/// </summary>
		public bool FullyContains(BCEllipseBounding ellipse)
		{
			return getTransformedBounding().Contains(ellipse.getTransformedBounding()) == ContainmentType.Contains;
		}

		public override float getDistance(Vector3 point)
		{
			BoundingBox box = getTransformedBounding();
			return Vector3.Distance((box.Min + box.Max) / 2, point);
		}

		public override ContainmentType Contains(Vector3 point)
		{
			return getTransformedBounding().Contains(point);
		}

		public override int Intersects(Plane plane)
		{
			PlaneIntersectionType result = getTransformedBounding().Intersects(plane);
			if (result == PlaneIntersectionType.Front)
				return OUTSIDE;
			if (result == PlaneIntersectionType.Back)
				return INSIDE;
			return INTERSECT;
		}

		public override float? Intersects(Ray ray)
		{
			return getTransformedBounding().Intersects(ray);
		}

		public override BCBoundingVolume clone(BCNode parent)
		{
			return new BCCubeBounding(original.Min, original.Max, parent);
		}

		/// <summary>
		/// Ellipses are taken by their enclosing boxes. An oriented box is contained when all its
		/// corners are.
		/// </summary>
		protected override void ContainsImpl(BCBoundingVolume volume, out ContainmentType result, out bool known)
		{
			known = true;
			if (volume.type == BoundingInt.CUBE)
			{
				result = getTransformedBounding().Contains(((BCCubeBounding)volume).getTransformedBounding());
			}
			else if (volume.type == BoundingInt.ELLIPSE)
			{
				result = getTransformedBounding().Contains(((BCEllipseBounding)volume).getTransformedBounding());
			}
			else if (volume.type == BoundingInt.SPHERE)
			{
				result = getTransformedBounding().Contains(((BCSphereBounding)volume).getTransformedBounding());
			}
			else if (volume.type == BoundingInt.OBB)
			{
				BCOrientedCubeBounding obb = (BCOrientedCubeBounding)volume;
				Vector3 extent = obb.getLocalExtent();
				Matrix transform = obb.getParentNode().getTransform();
				BoundingBox box = getTransformedBounding();
				result = ContainmentType.Contains;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -extent.X : extent.X, (i & 2) == 0 ? -extent.Y : extent.Y, (i & 4) == 0 ? -extent.Z : extent.Z);
					if (box.Contains(Vector3.Transform(corner, transform)) == ContainmentType.Disjoint)
					{
						result = Intersects(volume) ? ContainmentType.Intersects : ContainmentType.Disjoint;
						break;
					}
				}
			}
			else
			{
				result = ContainmentType.Disjoint;
				known = false;
			}
		}

		/// <summary>
		/// Spheres and ellipses use their own box tests; oriented boxes are left to them.
		/// </summary>
		protected override void IntersectsImpl(BCBoundingVolume volume, out bool result, out bool known)
		{
			known = true;
			if (volume.type == BoundingInt.CUBE)
			{
				result = getTransformedBounding().Intersects(((BCCubeBounding)volume).getTransformedBounding());
			}
			else if (volume.type == BoundingInt.ELLIPSE)
			{
				result = ((BCEllipseBounding)volume).Intersects(getTransformedBounding());
			}
			else if (volume.type == BoundingInt.SPHERE)
			{
				result = ((BCSphereBounding)volume).Intersects(getTransformedBounding());
			}
			else
			{
				result = false;
				known = false;
			}
		}

		/// <summary>
		/// The mesh is built once, in the parent's space, with the color of the first call.
		/// </summary>
		public override void prepareForDrawing(GraphicsDevice device, Color color)
		{
			if (cubeMesh == null)
			{
				cubeMesh = ProceduralModelers.CUBE_MODELER.createCube(original.Max.X - original.Min.X, original.Max.Y - original.Min.Y, original.Max.Z - original.Min.Z,
					(original.Min + original.Max) / 2, new BCVertexPosNormalContainer());
				BCMeshGraphicUtil.init(cubeMesh, device);
				BCMeshGraphicUtil.setColorEffect(cubeMesh, color, device);
			}
		}

		/// <summary>
		/// Needs prepareForDrawing first.
		/// </summary>
		public override void Draw(GameTime time)
		{
			cubeMesh.transform = parentNode == null ? Matrix.Identity : parentNode.getTransform();
			cubeMesh.Draw(time);
		}
	}
}
