/*
 * Defines a 60-byte skinned vertex and the XNA vertex elements that describe its layout to the
 * graphics device. The vertex holds a position, a four-component normal, a texture coordinate,
 * four blend weights and four bone indices. The init overloads build filled-in values,
 * getVertexElements returns a fresh element array, and getDeclaration builds one shared
 * VertexDeclaration on first use. The element offsets depend on the field order below, so the
 * fields and the elements must change together.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    public struct VertexPosNorTexSkin
    {
        /// <summary>
        /// Field order sets the byte layout: pos at 0 (12 bytes), nor at 12 (16), tex at 28 (8),
        /// weights at 36 (16) and the four shorts at 52 (8), ending at 60.
        /// </summary>
        public Vector3 pos;
        public Vector4 nor;     // potentially the 4th dimension of the normal can be used to perform
        // interpolation of the skinning vertex
        public Vector2 tex;
        public Vector4 weights;

        public short index0;
        public short index1;
        public short index2;
        public short index3;

        /// <summary>
        /// Equals the layout total, 12 + 16 + 8 + 16 + 8 = 60 bytes.
        /// </summary>
        public static int sizeInBytes = 60;
        /// <summary>
        /// Shared by every vertex of this type; it stays null until getDeclaration first runs.
        /// </summary>
        private static VertexDeclaration declaration = null;

        /// <summary>
        /// Returns a vertex with every component and index set to zero, the same as a default
        /// struct value.
        /// </summary>
        public static VertexPosNorTexSkin init()
        {
            VertexPosNorTexSkin vertex = new VertexPosNorTexSkin();
            vertex.pos.X = 0.0f;
            vertex.pos.Y = 0.0f;
            vertex.pos.Z = 0.0f;
            vertex.nor.X = 0.0f;
            vertex.nor.Y = 0.0f;
            vertex.nor.Z = 0.0f;
            vertex.nor.W = 0.0f;
            vertex.tex.X = 0.0f;
            vertex.tex.Y = 0.0f;
            vertex.weights.X = 0.0f;
            vertex.weights.Y = 0.0f;
            vertex.weights.Z = 0.0f;
            vertex.weights.W = 0.0f;
            vertex.index0 = 0;
            vertex.index1 = 0;
            vertex.index2 = 0;
            vertex.index3 = 0;
            return vertex;
        }

        /// <summary>
        /// Builds a vertex from scalars and always sets the normal's W to 0. The vector overload
        /// below instead keeps whatever W the caller passes.
        /// </summary>
        public static VertexPosNorTexSkin init(float x, float y, float z, float nx, float ny, float nz, float u, float v, float w0, float w1, float w2, float w3, short i0, short i1, short i2, short i3)
        {
            VertexPosNorTexSkin vertex = new VertexPosNorTexSkin();
            vertex.pos.X = x;
            vertex.pos.Y = y;
            vertex.pos.Z = z;
            vertex.nor.X = nx;
            vertex.nor.Y = ny;
            vertex.nor.Z = nz;
            vertex.nor.W = 0.0f;
            vertex.tex.X = u;
            vertex.tex.Y = v;
            vertex.weights.X = w0;
            vertex.weights.Y = w1;
            vertex.weights.Z = w2;
            vertex.weights.W = w3;
            vertex.index0 = i0;
            vertex.index1 = i1;
            vertex.index2 = i2;
            vertex.index3 = i3;
            return vertex;
        }

        public static VertexPosNorTexSkin init(Vector3 position, Vector4 normal, Vector2 texture, Vector4 weights, short index0, short index1, short index2, short index3) {
            VertexPosNorTexSkin vertex = new VertexPosNorTexSkin();
            vertex.pos = position;
            vertex.nor = normal;
            vertex.tex = texture;
            vertex.weights = weights;
            vertex.index0 = index0;
            vertex.index1 = index1;
            vertex.index2 = index2;
            vertex.index3 = index3;
            return vertex;
        }

        /// <summary>
        /// Returns a new array on each call, with the same five stream-0 elements that
        /// getDeclaration uses; the bone indices are read as Short4 at offset 52.
        /// </summary>
        public static VertexElement[] getVertexElements() {
            VertexElement[] elements = new VertexElement[]{
                 new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                 new VertexElement(0, 12, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
                 new VertexElement(0, 28, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                 new VertexElement(0, 36, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.BlendWeight, 0),
                 new VertexElement(0, 52, VertexElementFormat.Short4, VertexElementMethod.Default, VertexElementUsage.BlendIndices, 0)
            };
            return elements;
        }

        public static VertexDeclaration getDeclaration(GraphicsDevice device) {
            // Built once: the device is used only on the first call, and later calls return that
            // same declaration whatever device they pass.
            if (declaration == null)
            {
                declaration =
                    new VertexDeclaration(device, new VertexElement[]{
                 new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                 new VertexElement(0, 12, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
                 new VertexElement(0, 28, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                 new VertexElement(0, 36, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.BlendWeight, 0),
                 new VertexElement(0, 52, VertexElementFormat.Short4, VertexElementMethod.Default, VertexElementUsage.BlendIndices, 0),
            });
            }
            return declaration;
        }

        /// <summary>
        /// Shows only the position, so vertices that differ only in other fields print alike.
        /// </summary>
        public override String ToString() {
            return pos.ToString();
        }
    }
}
