/*
 * Computes a tangent, binormal and normal for each vertex of every part of a mesh from positions
 * and texture coordinates. A tangent frame is solved per triangle, then each vertex takes the
 * normalized average of the frames of the triangles that use it, as listed by
 * BCAdjacencyProcessor. Before that, the part's vertex container is replaced by a larger copy if
 * it lacks any of the three components, and the results are written back into it.
 */
using System.Collections.Generic;
using SyveVel.Common;
using SyveVel.Common.Threading;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework;

namespace SyveVel.Environment.Mesh.Util
{
public class BCTangentSpaceProcessor
{
	public static void calculateTangentSpace(BCMeshBase mesh)
	{
		// float.Epsilon is the smallest positive float, so the merge pass in BCAdjacencyProcessor
		// runs but joins only vertices at exactly the same position.
		calculateTangentSpace(mesh, float.Epsilon);
	}

	public static void calculateTangentSpace(BCMeshBase mesh, float tolerance)
	{
		for (int i = 0; i < mesh.getPartCount(); i++)
		{
			calculateTangentSpacePerVertex(mesh.getPart(i), tolerance);
		}
	}

	public static void calculateTangentSpacePerVertex(BCMeshPartBase part, float tolerance)
	{
		List<int>[] adjacency = BCAdjacencyProcessor.findFacesUsedByVertex(part, tolerance);
		calculateTangentSpacePerVertex(part, adjacency);
	}

	/// <summary>
	/// adjacency[i] must list the faces that use vertex i. A null entry, meaning a vertex no face
	/// uses, leaves that vertex as it is.
	/// </summary>
	public static void calculateTangentSpacePerVertex(BCMeshPartBase part, List<int>[] adjacency)
	{
		// Must come first: it may swap part.vertices for a new container, and both the face frames
		// below and the writes at the end go through part.vertices.
		ensureTangentSpaceComponents(part);
		Vector3[][] tangentSpacePerFace = getTangentSpacesPerFace(part);
		for (int i = 0; i < part.vertices.getSize(); i++)
		{
			if (adjacency[i] == null)
			{
				continue;
			}
			Vector3[] averages = getAverage(tangentSpacePerFace, adjacency[i]);
			Vector3 tan = averages[0];
			Vector3 bi = averages[1];
			Vector3 nor = averages[2];

			BCVertexComponent tangent = BCVertexComponent.init(BCVertexUsage.TANGENT, tan.X, tan.Y, tan.Z);
			BCVertexComponent binormal = BCVertexComponent.init(BCVertexUsage.BINORMAL, bi.X, bi.Y, bi.Z);
			BCVertexComponent normal = BCVertexComponent.init(BCVertexUsage.NORMAL, nor.X, nor.Y, nor.Z);

			part.vertices.setVertexComponent(i, tangent);
			part.vertices.setVertexComponent(i, binormal);
			part.vertices.setVertexComponent(i, normal);
		}
	}

	/// <summary>
	/// Sums each of the three vectors over the listed faces, divides by the count and normalizes.
	/// The division keeps the direction; tangents (1,0,0) and (0,1,0) sum to (1,1,0) and end as
	/// about (0.707, 0.707, 0).
	/// </summary>
	private static Vector3[] getAverage(Vector3[][] tangentSpace, List<int> toUse)
	{
		Vector3[] averages = new Vector3[] {Vector3.Zero, Vector3.Zero, Vector3.Zero}; 
		for (int i = 0; i < toUse.Count; i++)
		{
			averages[0].X += tangentSpace[toUse[i]][0].X;
			averages[0].Y += tangentSpace[toUse[i]][0].Y;
			averages[0].Z += tangentSpace[toUse[i]][0].Z;

			averages[1].X += tangentSpace[toUse[i]][1].X;
			averages[1].Y += tangentSpace[toUse[i]][1].Y;
			averages[1].Z += tangentSpace[toUse[i]][1].Z;

			averages[2].X += tangentSpace[toUse[i]][2].X;
			averages[2].Y += tangentSpace[toUse[i]][2].Y;
			averages[2].Z += tangentSpace[toUse[i]][2].Z;
		}

		averages[0].X /= toUse.Count;
		averages[0].Y /= toUse.Count;
		averages[0].Z /= toUse.Count;

		averages[1].X /= toUse.Count;
		averages[1].Y /= toUse.Count;
		averages[1].Z /= toUse.Count;

		averages[2].X /= toUse.Count;
		averages[2].Y /= toUse.Count;
		averages[2].Z /= toUse.Count;

		averages[0].Normalize();
		averages[1].Normalize();
		averages[2].Normalize();
		return averages;
	}

	/// <summary>
	/// Existing usages keep their order and any missing TANGENT, BINORMAL and NORMAL are appended
	/// in that order; only then is a BCGeneralVertexContainer built and the old data copied into
	/// it.
	/// </summary>
	private static void ensureTangentSpaceComponents(BCMeshPartBase part)
	{
		List<BCVertexUsage> currentUsages = new List<BCVertexUsage>();
		for (int i = 0; i < part.vertices.getVertexUsages().Length; i++)
		{
			currentUsages.Add(part.vertices.getVertexUsages()[i]);
		}
		bool different = false;
		if (!contains(BCVertexUsage.TANGENT, part.vertices.getVertexUsages()))
		{
			currentUsages.Add(BCVertexUsage.TANGENT);
			different = true;
		}
		if (!contains(BCVertexUsage.BINORMAL, part.vertices.getVertexUsages()))
		{
			currentUsages.Add(BCVertexUsage.BINORMAL);
			different = true;
		}
		if (!contains(BCVertexUsage.NORMAL, part.vertices.getVertexUsages()))
		{
			currentUsages.Add(BCVertexUsage.NORMAL);
			different = true;
		}
		if (different)
		{
			BCVertexUsage[] newUsages = currentUsages.ToArray();
			BCGeneralVertexContainer bigger = new BCGeneralVertexContainer(newUsages);
			BCVertexUtil.copy(part.vertices, bigger);
			part.vertices = bigger;
		}
	}

	private static bool contains(BCVertexUsage usage, BCVertexUsage[] usages)
	{
		for (int i = 0; i < usages.Length; i++)
		{
			if (usages[i].Equals(usage))
			{
				return true;
			}
		}
		return false;
	}

	public static Vector3[][] getTangentSpacesPerFace(BCMeshPartBase part)
	{
		// One frame per triangle, indexed by triangle number i/3, the same numbering the adjacency
		// lists use. Each vertex needs POSITION and TEXTURE components.
		Vector3[][] tangentSpaceForFace = new Vector3[part.indices.Length / 3][];
		for (int i = 0; i < part.indices.Length; i += 3)
		{

			Vector3 P1 = BCVertexUtil.constructVector3(part.vertices.getVertexComponent(part.indices[i], BCVertexUsage.POSITION));
			Vector3 P2 = BCVertexUtil.constructVector3(part.vertices.getVertexComponent(part.indices[i+1], BCVertexUsage.POSITION));
			Vector3 P3 = BCVertexUtil.constructVector3(part.vertices.getVertexComponent(part.indices[i+2], BCVertexUsage.POSITION));

			Vector2 UV1 = BCVertexUtil.constructVector2(part.vertices.getVertexComponent(part.indices[i], BCVertexUsage.TEXTURE));
			Vector2 UV2 = BCVertexUtil.constructVector2(part.vertices.getVertexComponent(part.indices[i+1], BCVertexUsage.TEXTURE));
			Vector2 UV3 = BCVertexUtil.constructVector2(part.vertices.getVertexComponent(part.indices[i+2], BCVertexUsage.TEXTURE));

			tangentSpaceForFace[i/3] = getTangentSpace(P1, P2, P3, UV1, UV2, UV3);
		}
		return tangentSpaceForFace;
	}

	/// <summary>
	/// Solves for tangent and binormal from edges P2-P1 and P3-P1 and their UV deltas; denuv2 is
	/// denuv1 negated. Example: positions (0,0,0),(1,0,0),(0,1,0) with UVs (0,0),(1,0),(0,1) give
	/// denuv1 = 1, denuv2 = -1, tangent (1,0,0), binormal (0,1,0) and normal bi × tan = (0,0,-1).
	/// </summary>
	public static Vector3[] getTangentSpace(Vector3 P1, Vector3 P2, Vector3 P3, Vector2 UV1, Vector2 UV2, Vector2 UV3)
	{
		float denuv1 = (UV2.X - UV1.X) * (UV3.Y - UV1.Y) - (UV2.Y - UV1.Y) * (UV3.X - UV1.X);
		float denuv2 = (UV2.Y - UV1.Y) * (UV3.X - UV1.X) - (UV2.X - UV1.X) * (UV3.Y - UV1.Y);
		// A zero determinant means the triangle's UVs are collinear; EPSILON replaces it so the
		// division stays finite, and the later Normalize discards the resulting magnitude.
		if (denuv1 == 0)
		{
			denuv1 = BCMathUtil.EPSILON;
		}
		if (denuv2 == 0)
		{
			denuv2 = BCMathUtil.EPSILON;
		}
		Vector3 tan = ((UV3.Y - UV1.Y) * (P2 - P1) - (UV2.Y - UV1.Y) * (P3 - P1)) / denuv1;
		Vector3 bi = ((UV3.X - UV1.X) * (P2 - P1) - (UV2.X - UV1.X) * (P3 - P1)) / denuv2;
		Vector3 nor = Vector3.Cross(bi, tan);
		tan.Normalize();
		bi.Normalize();
		nor.Normalize();
		return new Vector3[] {tan, bi, nor};
	}
}

}
