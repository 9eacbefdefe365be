/*
 * Builds box meshes with 24 vertices and 36 indices. Each of the six faces gets its own four
 * vertices, sharing one flat normal, plus per-corner colours, texture coordinates and two
 * triangles. The corner-based createCube fills the given vertex container and a new index
 * container face by face, passing the running index and vertex counts through createFace. The
 * size-based overloads compute eight corners around the origin or a given center and delegate to
 * it. The overloads that return a mesh wrap the container and indices in a single-part mesh.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util;
using SyveVel.Environment.Mesh;
using SyveVel.Common.Vertex;
using SyveVel.Common.Index;

namespace SyveVel.Util.Procedural{
	public class ProceduralCubeModeler{

		/// <summary>
		/// Appends four vertices and writes six indices, forming triangles (0,1,2) and (0,2,3)
		/// relative to the face's first vertex, then returns the advanced counters. For example,
		/// starting at index 6 and vertex 4, it writes 4,5,6,4,6,7 into slots 6 to 11 and returns
		/// 12 and 8. The four points must be coplanar and ordered around the face, since both the
		/// normal and the triangle split depend on that order.
		/// </summary>
		private void createFace(BCVertexContainer container, BCIndexContainer indices, int currentIndexIn, int currentVertexIn, out int currentIndex, out int currentVertex,
		                                  Vector3 v1, Color color1, Vector2 texCoord1,
		                                  Vector3 v2, Color color2, Vector2 texCoord2,
		                                  Vector3 v3, Color color3, Vector2 texCoord3,
		                                  Vector3 v4, Color color4, Vector2 texCoord4){
			
			// The normal is the cross product of the first two edges of the face. All four vertices
			// share it.
			Vector3 normal = Vector3.Cross(v2 - v1, v3 - v2);
			normal.Normalize();
			
			//position
			container.addVertex(crateVertexComponent(v1.X,v1.Y,v1.Z, normal.X,normal.Y,normal.Z, color1, texCoord1.X, texCoord1.Y));
			container.addVertex(crateVertexComponent(v2.X,v2.Y,v2.Z, normal.X,normal.Y,normal.Z, color2, texCoord2.X, texCoord2.Y));
			container.addVertex(crateVertexComponent(v3.X,v3.Y,v3.Z, normal.X,normal.Y,normal.Z, color3, texCoord3.X, texCoord3.Y));
			container.addVertex(crateVertexComponent(v4.X,v4.Y,v4.Z, normal.X,normal.Y,normal.Z, color4, texCoord4.X, texCoord4.Y));
			
			//front face.
			indices[currentIndexIn] = (short)currentVertexIn;
			indices[currentIndexIn + 1] = (short)(currentVertexIn + 1);
			indices[currentIndexIn + 2] = (short)(currentVertexIn + 2);
			indices[currentIndexIn + 3] = (short)(currentVertexIn);
			indices[currentIndexIn + 4] = (short)(currentVertexIn + 2);
			indices[currentIndexIn + 5] = (short)(currentVertexIn + 3);
			
			currentIndexIn += 6;
			currentVertexIn += 4;
			
			currentVertex = currentVertexIn;
			currentIndex = currentIndexIn;
			
		}

		/// <summary>
		/// Builds one vertex from position, colour, normal and texture components, scaling colour
		/// bytes to 0..1; for example, Color.Red becomes {1,0,0,1}.
		/// </summary>
		private BCVertexComponent[] crateVertexComponent(float x, float y, float z, float nx, float ny, float nz, Color color, float u, float v){
			return new BCVertexComponent[]{
				BCVertexComponent.init(BCVertexUsage.POSITION, new float[]{x, y, z}),
				BCVertexComponent.init(BCVertexUsage.COLOR, new float[]{(float)color.R/255, (float)color.G/255, (float)color.B/255, (float)color.A/255}),
				BCVertexComponent.init(BCVertexUsage.NORMAL, new float[]{nx, ny, nz}),
				BCVertexComponent.init(BCVertexUsage.TEXTURE, new float[]{u,v})
			};
		}

		public void createCube(Vector3 vBDL, Vector3 vBDR, Vector3 vBUR, Vector3 vBUL, Vector3 vFDL,Vector3 vFDR, Vector3 vFUR, Vector3 vFUL,
		                 BCVertexContainer container, out BCIndexContainer indiceValues){
		
			// Corners are not shared between faces, so a corner touched by three faces appears
			// three times, each copy with a different normal.
			int verticesCount = 24; //there are 24 vertex because the normals
			int totalIndiceCount = 36;
			
			container.init(verticesCount);
			indiceValues = new BCIndexContainer(totalIndiceCount, verticesCount);
			
			// Each of the eight corners gets its own colour, and every face that touches that
			// corner reuses it.
			Color nColor = Color.White;
			Color mColor = Color.Black;
			Color rColor = Color.Red;
			Color bColor = Color.Green;
			Color gColor = Color.Blue;
			Color yColor = Color.Yellow;
			Color cColor = Color.Cyan;
			Color pColor = Color.Magenta;
			
			// Every face maps its four vertices, in order, to (0,1), (1,1), (1,0) and (0,0), so
			// each face covers the whole texture.
			Vector2 leftBottomTexCoord = new Vector2(0f, 0f);
			Vector2 rightBottomTexCoord = new Vector2(1f, 0f);
			Vector2 rightTopTexCoord = new Vector2(1f, 1f);
			Vector2 leftTopTexCoord = new Vector2(0f, 1f);
			
			int currentIndex = 0;
			int currentVertex = 0;
			
			// Each face lists its corners so that (v2 - v1) × (v3 - v2) points out of the box.
			// With the size-based corners and positive sizes, the six calls cover z = +depth, z =
			// -depth, x = +width, x = -width, y = +height and y = -height, in that order.
			createFace(container, indiceValues, currentIndex, currentVertex, out currentIndex, out currentVertex,
			           vBDL, nColor, leftTopTexCoord, vBDR, mColor, rightTopTexCoord, vBUR, rColor, rightBottomTexCoord, vBUL, bColor, leftBottomTexCoord);
			
			createFace(container, indiceValues, currentIndex, currentVertex, out currentIndex, out currentVertex,
			           vFDR, yColor, leftTopTexCoord, vFDL, gColor, rightTopTexCoord, vFUL, pColor, rightBottomTexCoord, vFUR, cColor, leftBottomTexCoord);
			
			createFace(container, indiceValues, currentIndex, currentVertex, out currentIndex, out currentVertex,
			           vBDR, mColor, leftTopTexCoord, vFDR, yColor, rightTopTexCoord, vFUR, cColor, rightBottomTexCoord, vBUR, rColor, leftBottomTexCoord);
			
			createFace(container, indiceValues, currentIndex, currentVertex, out currentIndex, out currentVertex,
			           vFDL, gColor, leftTopTexCoord, vBDL, nColor, rightTopTexCoord, vBUL, bColor, rightBottomTexCoord, vFUL, pColor, leftBottomTexCoord);
			
			createFace(container, indiceValues, currentIndex, currentVertex, out currentIndex, out currentVertex,
			           vBUL, bColor, leftTopTexCoord, vBUR, rColor, rightTopTexCoord, vFUR, cColor, rightBottomTexCoord, vFUL, pColor, leftBottomTexCoord);
			
			createFace(container, indiceValues, currentIndex, currentVertex, out currentIndex, out currentVertex,
			           vBDR, mColor, leftTopTexCoord, vBDL, nColor, rightTopTexCoord, vFDL, gColor, rightBottomTexCoord, vFDR, yColor, leftBottomTexCoord);
		}

		public BCMesh createCube(Vector3 vBDL, Vector3 vBDR, Vector3 vBUR, Vector3 vBUL, Vector3 vFDL,Vector3 vFDR, Vector3 vFUR, Vector3 vFUL,
		                       BCVertexContainer container){
			
			BCIndexContainer indices;
			
			createCube(vBDL,  vBDR, vBUR,  vBUL, vFDL, vFDR,  vFUR, vFUL, container, out indices);
			
			BCMesh mesh = new BCMesh();
			BCMeshPart meshPart = new BCMeshPart(mesh, container, indices);
			
			mesh.addPart(meshPart);
			
			return mesh;
		}

		/// <summary>
		/// Halves each size so the box is centred on the origin; for example, width 2 puts x at -1
		/// and 1. The corners whose names start with B sit at +depth/2 and those starting with F at
		/// -depth/2.
		/// </summary>
		public void createCube(float width, float height, float depth, BCVertexContainer container, out BCIndexContainer indices){
			
			int verticesCount = 24; //there are 24 vertex because the normals
			
			container.init(verticesCount);
			
			width /= 2.0f;
			height /= 2.0f;
			depth /= 2.0f;
			
			Vector3 vBDL = new Vector3(-width, -height, depth);
			Vector3 vBDR = new Vector3(width, -height, depth);
			Vector3 vBUR = new Vector3(width, height, depth);
			Vector3 vBUL = new Vector3(-width, height, depth);
			Vector3 vFDL = new Vector3(-width, -height, -depth);
			Vector3 vFDR = new Vector3(width, -height, -depth);
			Vector3 vFUR = new Vector3(width, height, -depth);
			Vector3 vFUL = new Vector3(-width, height, -depth);
			
			createCube(vBDL,  vBDR, vBUR,  vBUL, vFDL, vFDR,  vFUR, vFUL, container, out indices);
		}

		public BCMesh createCube(float width, float height, float depth, BCVertexContainer container){
			
			BCIndexContainer indices;
			
			createCube(width, height, depth, container, out indices);
			
			BCMesh mesh = new BCMesh();
			BCMeshPart meshPart = new BCMeshPart(mesh, container, indices);
			
			mesh.addPart(meshPart);
			
			return mesh;
		}

		/// <summary>
		/// Same corners as the origin-centred overload, shifted by center; for example, width 2 and
		/// center.X 5 give x at 4 and 6.
		/// </summary>
		public void createCube(float width, float height, float depth, Vector3 center, BCVertexContainer container, out BCIndexContainer indices){
			
			int verticesCount = 24; //there are 24 vertex because the normals
			
			container.init(verticesCount);
			
			width /= 2.0f;
			height /= 2.0f;
			depth /= 2.0f;
			
			Vector3 vBDL = new Vector3(-width, -height, depth) + center;
			Vector3 vBDR = new Vector3(width, -height, depth) + center;
			Vector3 vBUR = new Vector3(width, height, depth) + center;
			Vector3 vBUL = new Vector3(-width, height, depth) + center;
			Vector3 vFDL = new Vector3(-width, -height, -depth) + center;
			Vector3 vFDR = new Vector3(width, -height, -depth) + center;
			Vector3 vFUR = new Vector3(width, height, -depth) + center;
			Vector3 vFUL = new Vector3(-width, height, -depth) + center;
			
			createCube(vBDL,  vBDR, vBUR,  vBUL, vFDL, vFDR,  vFUR, vFUL, container, out indices);
		}

		public BCMesh createCube(float width, float height, float depth, Vector3 center, BCVertexContainer container){
			
			BCIndexContainer indices;
			
			createCube(width, height, depth, center, container, out indices);
			
			BCMesh mesh = new BCMesh();
			BCMeshPart meshPart = new BCMeshPart(mesh, container, indices);
			
			mesh.addPart(meshPart);
			
			return mesh;
		}
	}
}
