/*
 * Builds flat quad geometry for a set of points, with four vertices and six indices (two
 * triangles) per position. The corners form the same rectangle around the origin for every quad.
 * The point's world position is written into each vertex's NORMAL component instead, so the
 * position data alone does not place the quads. The base overload fills the given containers. The
 * other two overloads wrap that result either in GPU buffers with counts or in a one-part BCMesh.
 */
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Environment.Mesh;
using SyveVel.Common.Vertex;
using Microsoft.Xna.Framework;
using SyveVel.Common.Index;

namespace SyveVel.Util.Procedural{
    public class ProceduralBillboardModeler{

        public void createStaticBillboard(Vector3[] positions, float unitHeight, float unitWidth, BCVertexContainer container, out BCIndexContainer indices){
            indices = new BCIndexContainer(positions.Length * 6, positions.Length * 4);

            //reservar espacio de una sola vez
            container.init(positions.Length*4);
            //creamos las mallas
            unitHeight /= 2;
            // Both sizes are halved to become corner offsets from the centre: unitHeight 2 and
            // unitWidth 1 give corners at y = ±1 and x = ±0.5.
            unitWidth /= 2;
            for (int i = 0; i < positions.Length; i++){
                createBilboard(positions[i], unitHeight, unitWidth, i, container, indices);
            }
        }

        /// <summary>
        /// Corners go upper-left, upper-right, lower-right, lower-left, with UVs (0,0), (1,0),
        /// (1,1), (0,1), so V grows downward.
        /// </summary>
        private void createBilboard(Vector3 position, float height, float width, int current, BCVertexContainer container, BCIndexContainer indices){
            Vector3 ul = new Vector3(-width, height, 0);
            Vector3 ur = new Vector3(width, height, 0);
            Vector3 dr = new Vector3(width, -height, 0);
            Vector3 dl = new Vector3(-width, -height, 0);
            float[] normalFA = toFloatArray(position);
            container.addVertex(getComponent(ul, normalFA, 0, 0));
            container.addVertex(getComponent(ur, normalFA, 1, 0));
            container.addVertex(getComponent(dr, normalFA, 1, 1));
            container.addVertex(getComponent(dl, normalFA, 0, 1));
            // Quad i owns index slots 6i..6i+5 and vertices 4i..4i+3, split into triangles (0,1,2)
            // and (0,2,3). For i = 2, slots 12..17 hold 8, 9, 10, 8, 10, 11. Indices are cast to
            // short, so the largest vertex index, 4n − 1, fits only while n ≤ 8192 quads.
            int offset = current * 6;
            int initVertexIndex = current * 4;
            indices[0 + offset] = (short)(0 + initVertexIndex);
            indices[1 + offset] = (short)(1 + initVertexIndex);
            indices[2 + offset] = (short)(2 + initVertexIndex);
            indices[3 + offset] = (short)(0 + initVertexIndex);
            indices[4 + offset] = (short)(2 + initVertexIndex);
            indices[5 + offset] = (short)(3 + initVertexIndex);
        }


        /// <summary>
        /// Packs one vertex as position, normal and texture coordinate, in that order.
        /// </summary>
        private BCVertexComponent[] getComponent(Vector3 position, float[] normalFA, float u, float v){
            BCVertexComponent[] returnValue = new BCVertexComponent[3];
            returnValue[0] = BCVertexComponent.init(BCVertexUsage.POSITION, toFloatArray(position));
            returnValue[1] = BCVertexComponent.init(BCVertexUsage.NORMAL, normalFA);
            returnValue[2] = BCVertexComponent.init(BCVertexUsage.TEXTURE, new float[] { u, v});
            return returnValue;
        }

        private float[] toFloatArray(Vector3 v){
            return new float[] { v.X, v.Y, v.Z };
        }



        public void createStaticBillboard(GraphicsDevice device, Vector3[] positions, float unitHeight, float unitWidth, BCVertexContainer container,
        out int vertexCount, out int faceCount, out VertexBuffer vertices, out IndexBuffer indices) {
            BCIndexContainer indexContainer;
            createStaticBillboard(positions, unitHeight, unitWidth, container, out indexContainer);
            vertexCount = container.getSize();
            // Three indices per triangle, so each billboard adds two faces.
            faceCount = indexContainer.Length / 3;
            vertices = container.createVertexBuffer(device);
            indices = indexContainer.createIndexBuffer(device);
        }


        public BCMesh createStaticBillboard(Vector3[] positions, float unitHeight, float unitWidth, BCVertexContainer container){
            BCIndexContainer indices;
            createStaticBillboard(positions, unitHeight, unitWidth, container, out indices);
            BCMesh returnValue = new BCMesh();
            returnValue.addPart(new BCMeshPart(returnValue, container, indices));
            return returnValue;
        }

    }
}
