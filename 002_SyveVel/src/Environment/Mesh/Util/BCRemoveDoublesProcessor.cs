/*
 * Merges duplicate vertices in each part of a mesh. Two vertices are duplicates when their
 * positions and their texture coordinates are both less than epsilon apart. The part's vertex
 * container is then rebuilt with one vertex per group, and its indices are rewritten.
 */
#region using directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Common.Vertex;

#endregion

namespace SyveVel.Environment.Mesh.Util
{
	public class BCRemoveDoublesProcessor
	{
		public static void removeDoubles(float epsilon, BCMesh mesh)
		{
			for (int i = 0; i < mesh.getPartCount(); i++)
			{
				removeDoubles(epsilon, mesh.getPart(i));
			}
		}

		private static void removeDoubles(float epsilon, BCMeshPart part)
		{
			BCVertexContainer vertices = part.vertices;
			List<BCVertexComponent[]> newVertexComponents = 
				new List<BCVertexComponent[]>();
			// map sends each old vertex to its new index, and -1 marks a vertex not yet assigned.
			int[] map = new int[vertices.getSize()];
			for(int i = 0; i < map.Length; i++)
			{
				map[i] = -1;
			}

			for(int i = 0; i < vertices.getSize(); i++)
			{
				if(map[i] == -1)
				{
					int mapIndex = newVertexComponents.Count;
					map[i] = mapIndex;
					// Matches are measured only against vertex i, whose components are the ones
					// kept. Example: if only vertices 0 and 3 of four match, map becomes [0, 1, 2,
					// 0] and three vertices remain.
					for (int j = i; j < vertices.getSize(); j++)
					{
						if (i != j && map[j] == -1)
						{
							float[] positionA = vertices.getVertexComponent(i, BCVertexUsage.POSITION);
							float[] positionB = vertices.getVertexComponent(j, BCVertexUsage.POSITION);
							float[] textureA = vertices.getVertexComponent(i, BCVertexUsage.TEXTURE);
							float[] textureB = vertices.getVertexComponent(j, BCVertexUsage.TEXTURE);
							Vector3 vertexA = new Vector3(positionA[0], positionA[1], positionA[2]);
							Vector3 vertexB = new Vector3(positionB[0], positionB[1], positionB[2]);
							Vector2 vertexTexA = new Vector2(textureA[0], textureA[1]);
							Vector2 vertexTexB = new Vector2(textureB[0], textureB[1]);

							// The comparisons are strict, so an epsilon of 0 merges nothing.
							if (Vector3.Distance(vertexA, vertexB) < epsilon 
								&& Vector2.Distance(vertexTexA, vertexTexB) < epsilon)
							{
								map[j] = mapIndex;
							}
						}
					}
					newVertexComponents.Add(vertices.getVertex(i));
				}
			}

			BCVertexContainer newVertices = vertices.cloneContainer();
			newVertices.init(newVertexComponents.Count);
			for (int i = 0; i < newVertexComponents.Count; i++)
			{
				newVertices.addVertex(newVertexComponents[i]);
			}

			// convert the indices to the new array
			for (int i = 0; i < part.indices.Length; i++)
			{
				part.indices[i] = map[part.indices[i]];
			}

            part.replaceVertices(newVertices);
            part.replaceIndices(part.indices);
		}
	}
}
