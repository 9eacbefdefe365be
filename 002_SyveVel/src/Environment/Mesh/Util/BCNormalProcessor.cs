/*
 * Rebuilds smooth vertex normals for each part of a mesh by averaging the normals of the faces
 * that use each vertex. For each part, face normals come first from the triangle list, then a list
 * of adjacent faces for each vertex within the given tolerance. Each vertex's normal is then
 * replaced by the negated, normalized average of its faces. Each stage registers a task with the
 * progress tracker and removes it when done; the weights 0.5, 0.25 and 0.25 add up to one part's
 * share of the whole.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Common.Vertex;

namespace SyveVel.Environment.Mesh.Util {
	public class BCNormalProcessor {

		public static void recreateNormalsSmooth(BCMeshBase mesh, float tolerance) {
			for(int i = 0; i < mesh.getPartCount(); i++) {
				BCMeshPartBase part = mesh.getPart(i);

				SyveVel.Common.Threading.BCTaskStateManager.addTask("getting the face normals for part " + i, 0.5f/mesh.getPartCount());

				Vector3[] faceNormals = getFaceNormals(part);

				SyveVel.Common.Threading.BCTaskStateManager.removeCurrentTask();

				SyveVel.Common.Threading.BCTaskStateManager.addTask("getting the adjacency for part " + i, 0.25f/mesh.getPartCount());

				List<int>[] adjacency = BCAdjacencyProcessor.findFacesUsedByVertex(part, tolerance);

				SyveVel.Common.Threading.BCTaskStateManager.removeCurrentTask();

				SyveVel.Common.Threading.BCTaskStateManager.addTask("calculating normal for part " + i, 0.25f/mesh.getPartCount());

				float completeSize = part.vertices.getSize();

				//update normals
				for(int k = 0; k < part.vertices.getSize(); k++) {
					BCVertexComponent component = new BCVertexComponent();
					// adjacency is indexed per vertex; a vertex that no face uses has no list and
					// keeps its normal.
					component.data = adjacency[k] == null ? part.vertices.getVertexComponent(k, BCVertexUsage.NORMAL) : getAverage(faceNormals, adjacency[k]);
					component.usage = BCVertexUsage.NORMAL;
					
					part.vertices.setVertexComponent(k, component);

					SyveVel.Common.Threading.BCTaskStateManager.addCurrentProgress(100.0f/completeSize);
				}

				SyveVel.Common.Threading.BCTaskStateManager.removeCurrentTask();
			}
		}

		/// <summary>
		/// Sums the unnormalized face normals, divides by the count, normalizes and flips the sign.
		/// For example, faces (0,0,2) and (0,0,4) give (0,0,3), normalized to (0,0,1) and returned
		/// as {0,0,-1}. Larger faces weigh more because their normals keep their length.
		/// </summary>
		private static float[] getAverage(Vector3[] faceNormals, List<int> toUse) {
			Vector3 calculated = new Vector3(0f, 0f, 0f);

			for(int i = 0; i < toUse.Count; i++) {
				calculated.X += faceNormals[toUse[i]].X;
				calculated.Y += faceNormals[toUse[i]].Y;
				calculated.Z += faceNormals[toUse[i]].Z;
			}

			calculated.X /= toUse.Count;
			calculated.Y /= toUse.Count;
			calculated.Z /= toUse.Count;

			calculated.Normalize();

			return new float[]{-calculated.X,-calculated.Y,-calculated.Z};
		}

		public static Vector3[] getFaceNormals(BCMeshPartBase part) {
			//the number of faces is size/3
			Vector3[] faceNormals = new Vector3[part.indices.Length/3];

			int faceArrayCount = 0;

			//calculate the face normals
			for(int index = 0; index < part.indices.Length; index+=3) {				
				float[] posOne = part.vertices.getVertexComponent(part.indices[index], BCVertexUsage.POSITION);
				float[] posTwo = part.vertices.getVertexComponent(part.indices[index+1], BCVertexUsage.POSITION);
				float[] posThree = part.vertices.getVertexComponent(part.indices[index+2], BCVertexUsage.POSITION);

				Vector3 v1 = new Vector3();
				BCVertexUtil.setComponents(ref v1, posOne);

				Vector3 v2 = new Vector3();
				BCVertexUtil.setComponents(ref v2, posTwo);

				Vector3 v3 = new Vector3();
				BCVertexUtil.setComponents(ref v3, posThree);

				Vector3 side1 = v2-v1;
				Vector3 side2 = v3-v1;

				// side2 × side1 is the reverse of side1 × side2, and getAverage negates the
				// average, which turns it back.
				Vector3 finalV = Vector3.Cross(side2,side1);

				faceNormals[faceArrayCount] = finalV; //normalize it when using it!
            
				// Each face adds 100 divided by the face count, so a full pass adds 100 to the
				// current task's progress.
				SyveVel.Common.Threading.BCTaskStateManager.addCurrentProgress(100.0f/(part.indices.Length/3));

				faceArrayCount++;
			}

			return faceNormals;
		}
	}
}
