/*
 * Builds an axis-aligned box around a mesh part from its vertex positions and stores it in the
 * part's bounding field. Any axis thinner than minSize is widened by half of minSize on each side,
 * so flat or point-like parts still get a box with volume.
 */
using System;
using SyveVel.Environment.Mesh;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework;

namespace SyveVel.Common.Bounding.Cube
{
	public class BCCubeBoundingResolver : BCBoundingResolver
	{
		public static BCCubeBoundingResolver instance = new BCCubeBoundingResolver();

		#region Implementation of BCBoundingResolver
		public void resolve(BCMeshPartBase part, float minSize)
		{
			float halfMinSize = minSize / 2;

			// The bounds start inverted so that the first vertex sets both of them. With no
			// vertices they stay infinite, and the widening below leaves them that way.
			Vector3 min_vec = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			Vector3 max_vec = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

			// go through all the vertices of the component and create the bounding box
			for (int i = 0; i < part.vertices.getSize(); i++)
			{
				populateBounds(part.vertices.getVertexComponent(i, BCVertexUsage.POSITION), ref min_vec, ref max_vec);
			}

			// For example, a flat quad with every Y at 2 and minSize 0.1 gets Y bounds from 1.95
			// to 2.05.
			if (Math.Abs(min_vec.X - max_vec.X) < minSize)
			{
				min_vec.X -= halfMinSize;
				max_vec.X += halfMinSize;
			}
			if (Math.Abs(min_vec.Y - max_vec.Y) < minSize)
			{
				min_vec.Y -= halfMinSize;
				max_vec.Y += halfMinSize;
			}
			if (Math.Abs(min_vec.Z - max_vec.Z) < minSize)
			{
				min_vec.Z -= halfMinSize;
				max_vec.Z += halfMinSize;
			}

			part.bounding = new BCCubeBounding(min_vec, max_vec, part);
		}
		#endregion

		/// <summary>
		/// Reads the first three floats of data as X, Y and Z and widens min and max to include
		/// them.
		/// </summary>
		public static void populateBounds(float[] data, ref Vector3 min, ref Vector3 max)
		{
			if (data[0] < min.X)
				min.X = data[0];
			if (data[1] < min.Y)
				min.Y = data[1];
			if (data[2] < min.Z)
				min.Z = data[2];

			if (data[0] > max.X)
				max.X = data[0];
			if (data[1] > max.Y)
				max.Y = data[1];
			if (data[2] > max.Z)
				max.Z = data[2];
		}
	}
}
