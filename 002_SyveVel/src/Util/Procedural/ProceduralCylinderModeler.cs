/*
 * Builds a closed cylinder or truncated cone along +Z from z = 0 to z = length, with its own
 * radius at each end. Vertices are laid out as the near centre, then for each end a cap ring and a
 * side ring from generateCover, then the far centre. The index pass fans both caps around their
 * centres and stitches the two side rings into quads. The second overload wraps the same buffers
 * in a single-part BCMesh.
 */
using System;
using SyveVel.Common.Index;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Mesh;

namespace SyveVel.Util.Procedural {
	public class ProceduralCylinderModeler {

		public void createCylinder(int log2divs, float length, float radixNear, float radixFar, BCVertexContainer container, out BCIndexContainer indices) {
			// There are divs = 2^log2divs points per ring; log2divs = 2 gives 4 points, 4·4+2 = 18
			// vertices and 16 triangles (4 per cap, 8 on the side), so 48 indices. Indices are
			// stored as short, so the largest index, 4·divs+1, limits log2divs to 12.
			int divs = (int) Math.Pow(2, log2divs);
			int vertexCount = 4 * divs + 2;
			int indexCount = 4 * divs;

			indices = new BCIndexContainer(indexCount * 3, vertexCount);
			container.init(vertexCount);

			BCVertexComponent position;
			BCVertexComponent normal;
			BCVertexComponent texture;

			// centre 1
			position = BCVertexComponent.init(BCVertexUsage.POSITION,new float[]{ 0, 0, 0});
			normal = BCVertexComponent.init(BCVertexUsage.NORMAL, new float[]{0,0,-1});
			texture = BCVertexComponent.init(BCVertexUsage.TEXTURE, new float[]{ 0.5f, 0f});

			// The near centre becomes vertex 0, and each generateCover call appends 2·divs
			// vertices: for divs = 4 the near cap ring is 1–4, the near side ring 5–8, the far cap
			// ring 9–12, the far side ring 13–16 and the far centre 17.
			container.addVertex(position, normal, texture);

			// circle 1
			generateCover(0, -1, container, divs, radixNear, length);
			generateCover(length, 1, container, divs, radixFar, length);

			// centre 2
			position = BCVertexComponent.init (BCVertexUsage.POSITION, new float[]{ 0, 0, length });
			normal = BCVertexComponent.init(BCVertexUsage.NORMAL, new float[]{ 0, 0, 1 });
			texture =  BCVertexComponent.init (BCVertexUsage.TEXTURE, new float[]{ 0.5f, 1f });
			container.addVertex(position, normal, texture);


			// index generation
			int i;
			int destinyIndex;

			// first cone
			int k = 0;
			destinyIndex = 1;
			int width = divs;
			// The near cap fan is triangles (0, d+1, d) for d = 1..divs−1, then (0, 1, divs)
			// closes the ring; the far cap uses the opposite order because its normal points the
			// other way.
			for (i = 0; i < width - 1; i++) {
				indices[k] = 0;
				indices[k+1] = (short) (destinyIndex + 1);
				indices[k+2] = (short) destinyIndex;
				k += 3;
				destinyIndex++;
			}
			indices[k] = 0;
			indices[k+1] = 1;
			indices[k+2] = (short) width;
			k += 3;

			// cylinder
			int originIndex1 = divs + 1;
			int destinyIndex1 = 3 * divs + 1;

			for (i = 0; i < divs - 1; i++) {
				indices[k] = (short) originIndex1;
				indices[k+1] = (short) (originIndex1 + 1);
				indices[k+2] = (short) (destinyIndex1 + 1);
				k += 3;

				indices[k] = (short) originIndex1;
				indices[k+1] = (short) (destinyIndex1 + 1);
				indices[k+2] = (short) destinyIndex1;
				k += 3;
				originIndex1++;
				destinyIndex1++;
			}
			indices[k] = (short) (2 * divs);
			indices[k+1] = (short) (divs + 1);
			indices[k+2] = (short) (3 * divs + 1);
			k += 3;
			indices[k] = (short) (2 * divs);
			indices[k+1] = (short) (3 * divs + 1);
			indices[k+2] = (short) (4 * divs);
			k += 3;

			// last cone
			destinyIndex = (2 * divs) + 1;
			width = divs;
			for (i = 0; i < width - 1; i++) {
				indices[k] = (short)((4 * divs) + 1);
				indices[k+1] = (short) destinyIndex;
				indices[k+2] = (short) (destinyIndex + 1);
				k += 3;
				destinyIndex++;
			}
			indices[k] = (short) ((4 * divs) + 1);
			indices[k+1] = (short) destinyIndex;
			indices[k+2] = (short) ((2 * divs) + 1);
		}

		private void generateCover(float zPos, float zNormal, BCVertexContainer container, int divs, float radix, float length) {
			BCVertexComponent position;
			BCVertexComponent normal;
			BCVertexComponent texture;

			// The first point sits at angle π/2, i.e. (0, radix), and the points advance by
			// 2π/divs in increasing angle.
			float dAngle = (float) (2 * Math.PI / divs);
			float angle;

			// circle 1
			float halfPI = (float)(Math.PI / 2);
			for (int i = 0; i < divs; i++) {
				angle = halfPI + dAngle * i;
				
				position = BCVertexComponent.init (BCVertexUsage.POSITION, 
						new float[]{
							(float) (radix * Math.Cos(angle)),
							(float) (radix * Math.Sin(angle)),
							zPos
						});
				normal = BCVertexComponent.init(BCVertexUsage.NORMAL, new float[]{0,0, zNormal});
				
				// u is atan2(x, y)/2π, the angle from +Y. Values below −0.001 wrap by adding 1,
				// and Abs folds tiny rounding negatives to near 0. For divs = 4 the points get u =
				// 0, 0.75, 0.5, 0.25.
				float tx = (float) (Math.Atan2(position.data[0], position.data[1]) / (2*Math.PI));
				if (tx < -0.001) {
					tx = 1f + tx;
				}
				tx = Math.Abs(tx);
				// v maps z = 0 to 0.1 and z = length to 0.9, leaving 0 and 1 to the centres; a
				// length of 0 makes v NaN.
				texture = BCVertexComponent.init (BCVertexUsage.TEXTURE, new float[]{ tx, 0.1f + position.data[2] / length * 0.8f });
				container.addVertex(position, normal, texture);
			}

			// circle 2. Disposed in a form that it is easier to map the texture.
			for (int i = 0; i < divs; i++) {
				angle = halfPI + dAngle * i;
				var p = new Vector2 (
					(float) (radix * Math.Cos(angle)),
					(float) (radix * Math.Sin(angle))
				);
				// The side ring repeats the cap ring's positions but with outward radial normals,
				// so the cap edge and the side do not share normals.
				var pn = new Vector2((float) Math.Cos(angle), (float) Math.Sin(angle));
				pn.Normalize();
				position = BCVertexComponent.init (BCVertexUsage.POSITION, 
					new float[]{
						p.X,
						p.Y,
						zPos
					});
				normal = BCVertexComponent.init(BCVertexUsage.NORMAL, new float[]{pn.X, pn.Y, 0});
				float tx = (float) (Math.Atan2(position.data[0], position.data[1]) / (2*Math.PI));
				if (tx < -0.001) {
					tx = 1f + tx;
				}
				tx = Math.Abs(tx);
				texture = BCVertexComponent.init (BCVertexUsage.TEXTURE, new float[]{ tx, 0.1f + position.data[2] / length * 0.8f});
				container.addVertex(position, normal, texture);
			}
		}

		/// <summary>
		/// Wraps the generated container and index buffer in a mesh with a single part.
		/// </summary>
		public BCMesh createCylinder(int log2divs, float lenght, float radixNear, float radixFar, BCVertexContainer container) {
			BCIndexContainer indices;
			createCylinder(log2divs, lenght, radixNear, radixFar, container, out indices);
			BCMesh mesh = new BCMesh();
			mesh.addPart (new BCMeshPart (mesh, container, indices));
			return mesh;
		}
	}
}
