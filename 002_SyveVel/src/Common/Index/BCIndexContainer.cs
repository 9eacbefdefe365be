/*
 * Stores mesh indices as shorts or ints, chosen once from the vertex count, and uploads them as a
 * matching write-only index buffer; callers read and write through the int indexer whatever the
 * storage.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Index
{
    public class BCIndexContainer
    {
        private bool isBig;

        private int[] indicesInt;
        private short[] indicesShort;

        public int Length;

        public BCIndexContainer(int indexCount, int vertexCount)
        {
            Length = indexCount;
            // The cutoff is short.MaxValue, 32767: 32766 vertices keep 16-bit indices, while 32767
            // or more switch to 32-bit.
            if (vertexCount >= short.MaxValue)
            {
                isBig = true;
                indicesInt = new int[indexCount];
            } else
            {
                isBig = false;
                indicesShort = new short[indexCount];
            }
        }

        public int this[int index]
        {
            get
            {
                if (isBig)
                {
                    return indicesInt[index];
                } 
                return indicesShort[index];
            }
            set
            {
                if (isBig)
                {
                    indicesInt[index] = value;
                } else
                {
                    // The cast keeps the value exactly only up to 32767, which the vertex-count
                    // rule covers as long as indices stay below the vertex count.
                    indicesShort[index] = (short) value;
                }
            }
        }

        public bool isContainerBig()
        {
            return isBig;
        }

        public IndexBuffer createIndexBuffer(GraphicsDevice device)
        {
            IndexBuffer indexBuffer;

            if (isBig)
            {
                // The element type given to the buffer has to match the array uploaded on the next
                // line, and both come from the same isBig choice.
                indexBuffer = new IndexBuffer(device, typeof (int), Length, BufferUsage.WriteOnly);
                indexBuffer.SetData(indicesInt);
            } else
            {
                indexBuffer = new IndexBuffer(device, typeof (short), Length, BufferUsage.WriteOnly);
                indexBuffer.SetData(indicesShort);
            }
            return indexBuffer;
        }
    }
}
