/*
 * Builds a sphere of radius radix centred on the origin by rotating one full circle in the XY
 * plane about the Y axis. The first ring keeps all divs points, with the poles at index 0 (top)
 * and divs/2 (bottom); each later ring adds only its divs − 2 non-pole points. After each ring,
 * generateSphereFaces stitches it to the next ring, whose vertex indices are predicted before
 * those vertices exist, and the last ring is stitched back to the first.
 */
using System;
using SyveVel.Common.Index;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Mesh;

namespace SyveVel.Util.Procedural {
	public class ProceduralSphereModeler {
		public static void createSlicedSphere(int slices, int log2divs, float radix, BCVertexContainer container, out BCIndexContainer indiceValues) {
			int divs = (int) Math.Pow(2, log2divs);
			// For slices of 2 or more there are slices rings, one every π/slices, since a full
			// circle turned by π covers the sphere. Each slice yields divs quads. With divs = 8
			// and slices = 4 that is 8 + 3·6 = 26 vertices, 64 triangles and 192 short indices.
			int vertexCount = divs + (slices - 1) * (divs - 2);
			int indexCount = slices * divs * 2;

			indiceValues = new BCIndexContainer(indexCount * 3, vertexCount);
			
			container.init(vertexCount);

			// generate equator
			Vector3[] radixValues = new Vector3[divs];
			float divisionAngle = (float)(2 * Math.PI / divs);
			float angle;
			float halfPI = (float)(Math.PI / 2);
			for (int i = 0; i < radixValues.Length; i++) {
				angle = halfPI + divisionAngle * i;
				radixValues[i].X = (float) (radix * Math.Cos(angle));
				radixValues[i].Y = (float) (radix * Math.Sin(angle));
				radixValues[i].Z = 0;
			}

			// generate alpha
			divisionAngle = (float) (2 * Math.PI / (2 * slices));
			Matrix rotation;
			int[] originValues = new int[divs];
			int[] destinyValues = new int[divs];
			
			int currentVertexIndex = 0;

			originValues[0] = 0;
			destinyValues[0] = 0;
			// The pole entries are 0 and divs/2 in every slice, so each quad touching a pole
			// collapses into one real triangle and one of zero area.
			originValues[divs / 2] = divs / 2;
			destinyValues[divs / 2] = divs / 2;

			BCVertexComponent position;
			BCVertexComponent normal;
			BCVertexComponent texture;

			int horizonY = 0;

			for (int j = 0; j < radixValues.Length; j++) {
				Vector3 vertex = radixValues[j];
				// vertex is a copy of the struct, so normalising it for the normal leaves
				// radixValues unchanged.
				vertex.Normalize();

				position = BCVertexComponent.init(BCVertexUsage.POSITION, new float[]{ radixValues[j].X, radixValues[j].Y, radixValues[j].Z});
				normal = BCVertexComponent.init(BCVertexUsage.NORMAL, new float[] {vertex.X, vertex.Y, vertex.Z});
				// u is atan2(x, z)/2π wrapped into [0, 1), and v is acos(y/|p|)/π, 0 at the top
				// pole and 1 at the bottom. The point (−r, 0, 0) gets u = −0.25+1 = 0.75 and v =
				// 0.5.
				float tx = (float) (Math.Atan2(position.data[0], position.data[2]) / (2*Math.PI));
				if (tx < -0.001) {
					tx = 1f + tx;
				}
				tx = Math.Abs(tx);
				texture = BCVertexComponent.init (
					BCVertexUsage.TEXTURE,
					new float[] {
						tx,
						(float) (Math.Acos (radixValues [j].Y / Math.Sqrt (radixValues [j].X * radixValues [j].X + radixValues [j].Y * radixValues [j].Y + radixValues [j].Z * radixValues [j].Z)) / Math.PI)
					} 
				);

				container.addVertex(position, normal, texture);
				originValues[j] = currentVertexIndex;
				// Ring 1 will hold the non-pole points in the same j order starting at index divs;
				// with divs = 8, the points j = 1, 2, 3, 5, 6, 7 map to 8–13.
				if (j != 0 && j != divs / 2) {
					destinyValues [j] = horizonY + divs;
					horizonY++;
				}
				currentVertexIndex++;
			}

			generateSphereFaces(originValues, destinyValues, indiceValues, 0);

			for (int i = 1; i < slices - 1; i++) {
				// Ring i is ring 0 turned by i·π/slices. Each ring is a block of divs − 2
				// vertices, so a point's partner in the next ring is exactly divs − 2 further on.
				rotation = Matrix.CreateRotationY(divisionAngle * i);
				for (int j = 0; j < radixValues.Length; j++) {
					if (j != 0 && j != divs / 2) {
						var vertex = Vector3.Transform(radixValues[j], rotation);
						var normalVertex = vertex;
						normalVertex.Normalize();
						position = BCVertexComponent.init(BCVertexUsage.POSITION, new float[]{ vertex.X, vertex.Y, vertex.Z});
						normal = BCVertexComponent.init(BCVertexUsage.NORMAL, new float[] {normalVertex.X, normalVertex.Y, normalVertex.Z});
						float tx = (float) (Math.Atan2(position.data[0], position.data[2]) / (2*Math.PI));
						if (tx < -0.001) {
							tx = 1f + tx;
						}
						tx = Math.Abs(tx);
						texture = BCVertexComponent.init (
							BCVertexUsage.TEXTURE,
							new float[] {
								tx,
								(float) (Math.Acos(vertex.Y / Math.Sqrt(vertex.X * vertex.X + vertex.Y * vertex.Y + vertex.Z * vertex.Z)) / Math.PI) 
							} 
						);
						container.addVertex(position, normal, texture);
						originValues[j] = currentVertexIndex;
						destinyValues[j] = currentVertexIndex + divs - 2;
						currentVertexIndex++;
					}
				}

				generateSphereFaces(originValues, destinyValues, indiceValues, i);
			}

			// end
			rotation = Matrix.CreateRotationY(divisionAngle * (slices - 1));
			for (int j = 0; j < radixValues.Length; j++) {
				// One more step of π/slices turns the last ring into ring 0 mirrored in x, whose
				// point j is ring 0's point divs − j. The final slice therefore closes onto the
				// first ring in reverse order, and j = 0 and divs/2 stay the poles.
				originValues[j] = destinyValues[j];
				destinyValues[j] = (divs - j) % divs;
				if (j != 0 && j != divs / 2) {
					var vertex = Vector3.Transform(radixValues[j], rotation);
					var normalVertex = vertex;
					normalVertex.Normalize();
					position = BCVertexComponent.init(BCVertexUsage.POSITION, new float[]{ vertex.X, vertex.Y, vertex.Z});
					normal = BCVertexComponent.init(BCVertexUsage.NORMAL, new float[] {normalVertex.X, normalVertex.Y, normalVertex.Z});
					float tx = (float) (Math.Atan2(position.data[0], position.data[2]) / (2*Math.PI));
					if (tx < -0.001) {
						tx = 1f + tx;
					}
					tx = Math.Abs(tx);
					texture = BCVertexComponent.init (
						BCVertexUsage.TEXTURE,
						new float[] {
							tx,
							(float) (Math.Acos(vertex.Y / Math.Sqrt(vertex.X * vertex.X + vertex.Y * vertex.Y + vertex.Z * vertex.Z)) / Math.PI) 
						} 
					);
					container.addVertex(position, normal, texture);
				}
			}

			generateSphereFaces(originValues, destinyValues, indiceValues, slices - 1);

		}

		private static void generateSphereFaces(int[] originSlice, int[] destinySlice, BCIndexContainer indiceValues, int slice) {
			// Each slice owns 6·divs indices starting at divs·slice·6, so the write position
			// depends only on the slice number.
			int k = originSlice.Length * slice * 6;

			int halfway = originSlice.Length / 2;
			int penultimateIndex = originSlice.Length - 1;

			int originIndex1;
			int originIndex2;
			int destinyIndex1;
			int destinyIndex2;

			// Points 0..divs/2 run down the meridian on one side of the axis, and the rest run
			// back up on the other side. The second loop therefore flips the triangle winding so
			// that both halves face the same way.
			for (int j = 0; j < halfway; j++) {
				originIndex1 = originSlice [j];
				originIndex2 = originSlice [j + 1];
				destinyIndex1 = destinySlice [j];
				destinyIndex2 = destinySlice [j + 1];

				indiceValues [k] = (short) originIndex1;
				indiceValues [k + 1] = (short) originIndex2;
				indiceValues [k + 2] = (short) destinyIndex2;

				indiceValues [k + 3] = (short) originIndex1;
				indiceValues [k + 4] = (short) destinyIndex2;
				indiceValues [k + 5] = (short) destinyIndex1;
				k += 6;
			}

			for (int j = halfway; j < penultimateIndex; j++) {
				originIndex1 = originSlice [j];
				originIndex2 = originSlice [j + 1];
				destinyIndex1 = destinySlice [j];
				destinyIndex2 = destinySlice [j + 1];

				indiceValues [k] = (short)originIndex1;
				indiceValues [k + 1] = (short)destinyIndex2;
				indiceValues [k + 2] = (short)originIndex2;
				indiceValues [k + 3] = (short)originIndex1;
				indiceValues [k + 4] = (short)destinyIndex1;
				indiceValues [k + 5] = (short)destinyIndex2;
				k += 6;
			}
			
			// The seam quad joins the last point, divs − 1, back to point 0 with the second-half
			// winding.
			originIndex1 = originSlice [penultimateIndex];
			originIndex2 = originSlice [0];
			destinyIndex1 = destinySlice [penultimateIndex];
			destinyIndex2 = destinySlice [0];

			indiceValues [k] = (short) originIndex1;
			indiceValues [k + 1] = (short) destinyIndex2;
			indiceValues [k + 2] = (short) originIndex2;

			indiceValues [k + 3] = (short) originIndex1;
			indiceValues [k + 4] = (short) destinyIndex1;
			indiceValues [k + 5] = (short) destinyIndex2;
		}

		/// <summary>
		/// Wraps the filled container and index buffer in a BCMesh with one part.
		/// </summary>
		public BCMesh createSlicedSphere(int slices, int log2divs, float radix, BCVertexContainer emptyContainer) {
			BCIndexContainer indiceValues;
			
			createSlicedSphere(slices, log2divs, radix,emptyContainer, out indiceValues);
			BCMesh mesh = new BCMesh();
			BCMeshPart part = new BCMeshPart(mesh, emptyContainer, indiceValues);
			mesh.addPart(part);
			return mesh;
		}

	}
	
}
