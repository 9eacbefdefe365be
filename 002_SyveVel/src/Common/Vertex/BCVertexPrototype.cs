/*
 * Describes a vertex layout from an ordered list of usages. It computes each usage's start both in
 * floats and in bytes, so containers can index raw float arrays and build matching XNA vertex
 * elements. Offsets and sizes are held in bytes, and 255 is kept as getOffset's not-found answer.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace SyveVel.Common.Vertex
{
    public class BCVertexPrototype
    {
        private byte[] offsets;
        private byte[] offsetsInBytes;
        private byte size;
        private byte sizeInBytes;
        public BCVertexUsage[] usages;

        public BCVertexPrototype(BCVertexUsage[] usages)
        {
            this.usages = usages;
            this.offsets = new byte[usages.Length];
            this.offsetsInBytes = new byte[usages.Length];
            this.size = 0;
            // Running sums: if the usages report sizes 3, 3 and 2, the offsets become 0, 3 and 6
            // and size ends at 8.
            for (int i = 0; i < usages.Length; i++)
            {
                this.offsets[i] = this.size;
                this.size += usages[i].getSize();
                this.offsetsInBytes[i] = this.sizeInBytes;
                this.sizeInBytes += usages[i].getSizeInBytes();
            }
        }

        public byte getOffset(BCVertexUsage usage)
        {
            for (int i = 0; i < this.usages.Length; i++)
            {
                // Matches by reference first, then by Equals, so equal but distinct usage objects
                // find the same slot.
                if (usage == this.usages[i] || (usage != null && usage.Equals(this.usages[i])))
                {
                    return this.offsets[i];
                }
            }
            return 255;
        }

        public byte getSize()
        {
            return this.size;
        }

        public byte getSizeInBytes()
        {
            // Derived from the float count at four bytes per float.
            return (byte) (this.size * 4);
        }

        public VertexElement[] getVertexElements()
        {
            List<VertexElement> result = new List<VertexElement>();
            for (int i = 0; i < this.usages.Length; i++)
            {
                // Each element gets the byte offset of its usage within the vertex.
                result.Add(this.usages[i].getVertexElem(this.offsetsInBytes[i]));
            }
            return result.ToArray();
        }

        public VertexDeclaration getDeclaration(GraphicsDevice device)
        {
            return new VertexDeclaration(device, this.getVertexElements());
        }
    }
}
