/*
 * Defines a vertex that packs a position, a four-component normal and a texture coordinate, with
 * factory methods that fill it and a matching vertex declaration for the graphics device. The
 * element offsets in getVertexElements follow the field order, and sizeInBytes must equal their
 * total, so all three change together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    public struct VertexPosNorTex
    {
        public Vector3 pos;
        public Vector4 nor;
        public Vector2 tex;
        /// <summary>
        /// Stride in bytes: 12 for the Vector3 position plus 16 for the Vector4 normal plus 8 for
        /// the Vector2 texture coordinate gives 36.
        /// </summary>
        public static int sizeInBytes = 36;

        /// <summary>
        /// Built lazily by getDeclaration and shared by every caller afterwards.
        /// </summary>
        private static VertexDeclaration declaration = null;

        /// <summary>
        /// Returns a vertex with every component zero; the normal's W is not written here but is
        /// zero because a new struct starts zeroed.
        /// </summary>
        public static VertexPosNorTex init()
        {
            VertexPosNorTex vertex = new VertexPosNorTex();
            vertex.pos.X = 0;
            vertex.pos.Y = 0;
            vertex.pos.Z = 0;
            vertex.nor.X = 0;
            vertex.nor.Y = 0;
            vertex.nor.Z = 0;
            vertex.tex.X = 0;
            vertex.tex.Y = 0;
            return vertex;
        }

        /// <summary>
        /// Takes the normal as three floats and fixes its W at 0.
        /// </summary>
        public static VertexPosNorTex init(float x, float y, float z, float nx, float ny, float nz, float u, float v)
        {
            VertexPosNorTex vertex = new VertexPosNorTex();
            vertex.pos.X = x;
            vertex.pos.Y = y;
            vertex.pos.Z = z;
            vertex.nor.X = nx;
            vertex.nor.Y = ny;
            vertex.nor.Z = nz;
            vertex.nor.W = 0;
            vertex.tex.X = u;
            vertex.tex.Y = v;
            return vertex;
        }

        public static VertexPosNorTex init(Vector3 position, Vector4 normal, Vector2 texture)
        {
            VertexPosNorTex vertex = new VertexPosNorTex();
            vertex.pos = position;
            vertex.nor = normal;
            vertex.tex = texture;
            return vertex;
        }

        /// <summary>
        /// Offsets 0, 12 and 28 are the running sums of the preceding element sizes; every element
        /// reads from stream 0.
        /// </summary>
        public static VertexElement[] getVertexElements()
        {
            return new VertexElement[]{
                new VertexElement(0,0,VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Position,0),
                new VertexElement(0,12,VertexElementFormat.Vector4,VertexElementMethod.Default,VertexElementUsage.Normal,0),
                new VertexElement(0,28,VertexElementFormat.Vector2,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,0)
            };
        }

        /// <summary>
        /// The declaration is created on the first call, for the device passed then; later calls
        /// return that same object whatever device they pass.
        /// </summary>
        public static VertexDeclaration getDeclaration(GraphicsDevice device)
        {
            if (declaration == null)
            {
                declaration = new VertexDeclaration(device, getVertexElements());
            }
            return declaration;
        }

        public override string ToString()
        {
            return pos.ToString();
        }
    }
}
