/*
 * Builds a heightmap terrain on a regular grid centered on the origin and answers height queries
 * on it. The first mesh part holds the full grid. prepareForCulling cuts that grid into equal
 * sub-plane parts, each with its own bounding box, and removes the full part from the mesh. Height
 * queries still read the full grid through originalPart. They find the cell under a point and
 * interpolate over one of its two triangles.
 */
#region using directives

using System;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Mesh;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SyveVel.Common.Index;
using SyveVel.Common.Vertex;
using SyveVel.Util.Procedural;
using SyveVel.Common.Threading;
using SyveVel.Common;
using SyveVel.Effects.Composer;
using SyveVel.Effects;
using SyveVel.Common.Bounding.Cube;

#endregion

namespace SyveVel.Environment.Terrain
{
	public class BCTerrain : BCWalkable
	{
		#region Fields

		public BCMesh terrainMesh;
		private BCMeshPart originalPart;
		private Vector3 center;
		private float dx;
		private float dz;
		/// <summary>
		/// cols and rows count grid cells, which is one fewer than the vertices along each axis.
		/// </summary>
		private int cols, rows;
		#endregion

		#region Initialization

		public BCTerrain(GraphicsDevice device, string fileName,
            float dx, float dz, int vertCountX, int vertCountZ,
			float scale, float offset, float texScale, int depth,
			BCHeightModifier heightModifier, BCVertexContainer emptyContainer,
			ContentManager content)
		{
            BCTaskStateManager.addTask("Creating height map", 1);
			Vector3 center = new Vector3(0, 0, 0);

			terrainMesh = ProceduralModelers.HEIGHT_MAP_MODELER
				.createHeightMap(device, fileName, dx, dz, vertCountX, vertCountZ,
					   center, scale, offset, texScale, depth, heightModifier, emptyContainer,
					   content);

			originalPart = terrainMesh.getPart(0);
			this.dx = dx;
			this.dz = dz;
			cols = vertCountX - 1;
			rows = vertCountZ - 1;

			this.center = center;
            BCTaskStateManager.removeCurrentTask();
		}
		#endregion

		#region Methods

		public void prepareForCulling(GraphicsDevice device, int dcX, int dcZ)
		{
			int corCols = cols; int corRows = rows;
			// dcX and dcZ arrive as vertex counts per sub-plane side and become cell counts here.
			// They must be at least 2, because they are then used as divisors.
			dcX--; dcZ--;
            BCTaskStateManager.addTask("creating the subplanes", 1);
			
			// Cells that cannot fill a whole sub-plane are dropped. Example: 101 cells with dcX 11
			// (10 cells each) keeps 100 cells, giving 10 sub-plane columns.
			if (corCols % dcX != 0)
			{
				corCols -= corCols % dcX;
			}
			if (corRows % dcZ != 0)
			{
				corRows -= corRows % dcZ;
			}

			int newColCount = corCols / dcX;
			int newRowCount = corRows / dcZ;
			float totalPlanes = (float)(newColCount * newRowCount);
			for (int z = 0; z < newRowCount; z++)
			{
				for (int x = 0; x < newColCount; x++)
				{					
					terrainMesh.addPart(this.createSubPlane(device, x * dcX, z * dcZ, dcX, dcZ));
                    BCTaskStateManager.addCurrentProgress(100 / totalPlanes);
				}
			}

			// Part 0 is the full grid, so this method runs once; a second call would remove a
			// sub-plane instead.
			terrainMesh.removePart(0);
            BCTaskStateManager.removeCurrentTask();
		}
        

		/***
		 * Creates another mesh part that results from the segment-ciruction of the 
		 * whole plane mesh.
		 * 
		 * The new mesh part will be assumed to be composed of vertices the are in 
		 * the region within [x0, z0, x0 + dcX, z0 + dcZ] of the 2D array represented
		 * by the original whole grid of vertices - those making up the whole heightmap.
		 ***/
		private BCMeshPart createSubPlane(GraphicsDevice device, int x0, int z0, int dcX, int dcZ)
		{
			BCVertexContainer vertices = originalPart.vertices.cloneContainer();
			vertices.init((dcX + 1) * (dcZ + 1));
			// Each cell has 6 indices (two triangles). Local indices are stored as short, so (dcX
			// + 1) * (dcZ + 1) must fit in that type.
			BCIndexContainer indices = new BCIndexContainer(dcX * dcZ * 6, (dcX + 1) * (dcZ + 1));
			int indexCounter = 0;
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			for (int z = z0; z < z0 + dcZ; z++)
			{
				for (int x = x0; x < x0 + dcX; x++)
				{
					// The original indices are laid out row-major, 6 per cell.
					int startIndex = (x + z * cols) * 6;
					for (int i = startIndex; i < startIndex + 6; i++)
					{
						int currentIndex = originalPart.indices[i];
						short convertedIndex = convertVertexIndex(currentIndex, x0, z0, cols + 1, dcX + 1);

						indices[indexCounter] = convertedIndex;
						BCVertexComponent[] components = originalPart.vertices.getVertex(currentIndex);
						vertices.setVertex(convertedIndex, components);
						indexCounter++;

						float[] positions = originalPart.vertices.getVertexComponent(currentIndex, BCVertexUsage.POSITION);
						// Grows the sub-plane's bounding box with each referenced vertex.
						BCCubeBoundingResolver.populateBounds(positions, ref min, ref max);
					}
				}
			}

			BCMeshPart sub = new BCMeshPart(terrainMesh, vertices, indices);
			sub.resetDevice(device);
			sub.effect = new BCDynamicEffect(device, new BCFunction[0]);
            sub.bounding = new BCCubeBounding(min, max, sub);
            ((BCCubeBounding)sub.bounding).prepareForDrawing(device, Color.Blue);
            return sub;
		}

		private short convertVertexIndex(int index, int vx0, int vz0, int vertCountZ, int newCountX)
		{
			// Splits a full-grid index into its remainder and quotient by row length, then offsets
			// them by the sub-plane origin. Example: with a row length of 101, index 1030
			// (remainder 20, quotient 10), x0 = 20, z0 = 10 and newCountX = 11, the result is 0.
			int vertexPositionZ = index % vertCountZ;
			int vertexPositionX = (index - (index % vertCountZ)) / vertCountZ;
			return (short)((vertexPositionZ - vx0) +
						(vertexPositionX - vz0) * newCountX);
		}
		#endregion


		#region INTERACTION ROUTINES

		private int getFace(Vector3 pos, out int x, out int z)
		{
			// Points on or past an edge are nudged inward by EPSILON, so a point on the far border
			// maps to the last cell. Example: with cols 100 and dx 2, X = 100 gives x = 99, not
			// 100.
			if (pos.X >= ((float)cols * dx) / 2f)
			{
				pos.X -= BCMathUtil.EPSILON;
			}
			if (pos.X <= -((float)cols * dx) / 2f)
			{
				pos.X += BCMathUtil.EPSILON;
			}
			if (pos.Z >= ((float)rows * dz) / 2f)
			{
				pos.Z -= BCMathUtil.EPSILON;
			}
			if (pos.Z <= -((float)rows * dz) / 2f)
			{
				pos.Z += BCMathUtil.EPSILON;
			}

			x = (int)((pos.X + ((float)cols * dx) / 2f) / dx);
			// Z is flipped: row 0 lies at Z = rows * dz / 2, and rows advance toward negative Z.
			z = (int)((-pos.Z + ((float)rows * dz) / 2f) / dz);
			return ((x + z * cols) * 6);
		}
		#region get face info method
		private bool getInFaceInfo(int face, int x, int z, Vector3 pos, out bool inUpperFace,
			out float sX, out float sZ, 
			out Vector3 A, out Vector3 B, out Vector3 C, out Vector3 D)
		{
			int A_ind, B_ind, C_ind, D_ind;
			// Rejects faces outside the index array and columns outside 0 to cols - 1.
			if (face <= originalPart.indices.Length - 6 && face >= 0 && x >= 0 && x < cols)
			{
				A_ind = originalPart.indices[face];
				B_ind = originalPart.indices[face + 2];
				C_ind = originalPart.indices[face + 1];
				D_ind = originalPart.indices[face + 5];
				

				A = BCVertexUtil.constructVector3(
					originalPart.vertices.getVertexComponent(A_ind, BCVertexUsage.POSITION));
				// Vector B is read from the index at face + 1 and vector C from face + 2;
				// getHeight relies on these roles.
				B = BCVertexUtil.constructVector3(
					originalPart.vertices.getVertexComponent(C_ind, BCVertexUsage.POSITION));
				C = BCVertexUtil.constructVector3(
					originalPart.vertices.getVertexComponent(B_ind, BCVertexUsage.POSITION));
				D = BCVertexUtil.constructVector3(
					originalPart.vertices.getVertexComponent(D_ind, BCVertexUsage.POSITION));
					
				// sX and sZ are the point's offsets within the cell, as fractions of dx and dz.
				sX = (pos.X + ((float)cols * dx) / 2f - (float)x * dx)/dx;
				sZ = (((float)rows * dz) / 2f - pos.Z - (float)z * dz)/dz;

				// sX + sZ < 1 selects the triangle containing corner A; the other triangle
				// contains D.
				if (sZ < 1 - sX)
				{
					inUpperFace = true;
				}
				else
				{
					inUpperFace = false;
				}

				return true;
			}

			inUpperFace = false;
			sX = -1; sZ = -1; D = A = B = C = new Vector3();
			return false;
		}
		#endregion
		#endregion

		#region Implementation Of BCWalkable
        
        public bool getHeight(ref Vector3 pos)
        {
            int x, z;
            int face = getFace(pos, out x, out z);
            bool inUpper;
            float sX, sZ;
            Vector3 A, B, C, D;

            bool inMesh = getInFaceInfo(face, x, z, pos, out inUpper, out sX, out sZ,
                out A, out B, out C, out D);
            if (inMesh)
            {
                float f0, f1;
                if (inUpper)
                {
                    f0 = B.Y - A.Y;
                    f1 = C.Y - A.Y;
                    // Interpolates from A along B and C. Example: A.Y = 0, B.Y = 2, C.Y = 4, sX =
                    // 0.25 and sZ = 0.5 give 0.5 + 2 = 2.5.
                    pos.Y = A.Y + sX * f0 + sZ * f1;
                    return true;
                }
                else
                {
                    f0 = C.Y - D.Y;
                    f1 = B.Y - D.Y;
                    // Interpolates from the opposite corner D, using the complements of sX and sZ.
                    pos.Y = D.Y + (1 - sX) * f0 + (1 - sZ) * f1;
                    return true;
                }
            }

            // Outside the grid, pos is left unchanged and false is returned.
            return false;
        }
		#endregion
	}
}
