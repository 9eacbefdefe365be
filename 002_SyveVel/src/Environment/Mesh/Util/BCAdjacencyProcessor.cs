/*
 * Builds, for each vertex of a mesh part, the list of triangle numbers that reference it, reading
 * the index buffer three entries at a time. An optional second pass joins the lists of vertices
 * whose positions lie within a tolerance, so copies of one point split by a seam see the same
 * faces. Progress is reported to BCTaskStateManager while triangles are counted.
 */
using System.Collections.Generic;
using SyveVel.Common;
using SyveVel.Common.Threading;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework;

namespace SyveVel.Environment.Mesh.Util
{
public class BCAdjacencyProcessor
{

	public static List<int>[] findFacesUsedByVertex(BCMeshPartBase part)
	{
		return findFacesUsedByVertex(part, BCMathUtil.EPSILON);
	}

	public static List<int>[] findFacesUsedByVertex(BCMeshPartBase part, float tolerance)
	{
		// One slot per vertex; a slot stays null when no triangle references that vertex.
		List<int>[] adjacency = new List<int>[part.vertices.getSize()];
		int count = 0;
		for (int i = 0; i < part.indices.Length; i += 3)
		{
			if (adjacency[part.indices[i]] == null)
			{
				adjacency[part.indices[i]] = new List<int>();
			}
			if (adjacency[part.indices[i + 1]] == null)
			{
				adjacency[part.indices[i + 1]] = new List<int>();
			}
			if (adjacency[part.indices[i + 2]] == null)
			{
				adjacency[part.indices[i + 2]] = new List<int>();
			}
			adjacency[part.indices[i]].Add(count);
			adjacency[part.indices[i + 1]].Add(count);
			adjacency[part.indices[i + 2]].Add(count);
			// Each triangle adds 100 divided by the triangle count, so this pass sums to about
			// 100: 12 indices make 4 triangles of 25 each.
			BCTaskStateManager.addCurrentProgress(100f / (part.indices.Length / 3));
			count++;
		}

		// The vertex comparison is O(n²). Each matching pair merges the lists of both vertices
		// without repeating face indices; vertices that no face uses are skipped.
		if (tolerance > 0)
		{
			for (int i = 0; i < part.vertices.getSize(); i++)
			{
				for (int j = i + 1; j < part.vertices.getSize(); j++)
				{
					Vector3 a = BCVertexUtil.constructVector3(part.vertices.getVertexComponent(i, BCVertexUsage.POSITION));
					Vector3 b = BCVertexUtil.constructVector3(part.vertices.getVertexComponent(j, BCVertexUsage.POSITION));
					if (adjacency[i] != null && adjacency[j] != null && Vector3.Distance(a, b) < tolerance)
					{
						addMissing(adjacency[i], adjacency[j]);
						addMissing(adjacency[j], adjacency[i]);
					}
				}
			}
		}
		return adjacency;
	}

	/// <summary>
	/// Appends each face in source that target lacks, keeping the order of both lists.
	/// </summary>
	private static void addMissing(List<int> target, List<int> source)
	{
		foreach (int face in source)
		{
			if (!target.Contains(face))
			{
				target.Add(face);
			}
		}
	}
}

}
