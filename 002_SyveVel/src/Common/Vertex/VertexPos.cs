/*
 * Describes a vertex holding only a position for the graphics device. init returns a vertex at the
 * origin, getVertexElements lists one Vector3 position element at offset 0 of stream 0, and
 * getDeclaration builds a VertexDeclaration from those elements.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    /// <summary>
    /// Position-only vertex: one Vector3, 12 bytes.
    /// </summary>
    public struct VertexPos
    {
        /// <summary>
        /// Three 4-byte floats give 12 bytes, matching the single element listed in
        /// getVertexElements.
        /// </summary>
        public static int sizeInBytes = 3 * sizeof(float);

        /// <summary>
        /// Cached from the first device passed in, like the other vertex types.
        /// </summary>
        private static VertexDeclaration declaration = null;

        public Vector3 pos;

        public static VertexPos init()
        {
            VertexPos vertex = new VertexPos();
            vertex.pos.X = 0;
            vertex.pos.Y = 0;
            vertex.pos.Z = 0;
            return vertex;
        }

        public static VertexElement[] getVertexElements()
        {
            return new VertexElement[]{
                new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0)
            };
        }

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
