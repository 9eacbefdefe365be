/*
 * Stores vertices as one flat float array laid out by a BCVertexPrototype. Vertex n starts at n
 * times the prototype's float count, and each usage sits at the prototype's offset inside that
 * vertex. init must be called before any read or write, because only init allocates the array.
 * addVertex fills slots in order from an internal cursor, while setVertex and the getters address
 * slots directly. createVertexBuffer copies the whole array into a write-only GPU buffer.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    public class BCGeneralVertexContainer : BCVertexContainer
    {
        private float[] data;
        /// <summary>
        /// Slot the next addVertex call writes; only addVertex advances it.
        /// </summary>
        private int index;
        private BCVertexPrototype prototype;
        private VertexBuffer buffer;

        public BCGeneralVertexContainer(BCVertexUsage[] usages)
        {
            this.prototype = new BCVertexPrototype(usages);
        }

        public void init(int size)
        {
            // size counts vertices, not floats: with a prototype of 8 floats, init(100) allocates
            // 800 floats.
            this.data = new float[size * this.prototype.getSize()];
        }

        public int getSize()
        {
            return (this.data.Length / this.prototype.getSize());
        }

        public float[] getRawData()
        {
            return this.data;
        }

        public void setVertex(int pos, BCVertexComponent[] components)
        {
            // Positions at or past the vertex count are ignored without error.
            if (pos < (this.data.Length / this.prototype.getSize()))
            {
                pos *= this.prototype.getSize();
                for (int i = 0; i < components.Length; i++)
                {
                    int offset = this.prototype.getOffset(components[i].usage);
                    // 255 is the prototype's answer for a usage it does not hold. Such components
                    // are skipped, so a vertex can be written with any subset of its usages.
                    if (offset != 255)
                    {
                        offset += pos;
                        // Copies as many floats as the component supplies, not the usage size.
                        for (int j = 0; j < components[i].data.Length; j++)
                        {
                            this.data[offset + j] = components[i].data[j];
                        }
                    }
                }
            }
        }

        public void addVertex(BCVertexComponent[] components)
        {
            this.setVertex(this.index, components);
            this.index++;
        }

        public BCVertexUsage[] getVertexUsages()
        {
            return this.prototype.usages;
        }

        /// <summary>
        /// The clone shares the usage array and has no data, so init must be called on it before
        /// use.
        /// </summary>
        public BCVertexContainer cloneContainer()
        {
            return new BCGeneralVertexContainer(this.prototype.usages);
        }

        /// <summary>
        /// Returns a fresh copy of usage.getSize() floats. Returns null when the slot is out of
        /// range or the usage is not in the layout.
        /// </summary>
        public float[] getVertexComponent(int pos, BCVertexUsage usage)
        {
            if (pos < (this.data.Length / this.prototype.getSize()))
            {
                pos *= this.prototype.getSize();
                int offset = this.prototype.getOffset(usage);
                if (offset != 255)
                {
                    offset += pos;
                    float[] result = new float[usage.getSize()];
                    for (int i = 0; i < usage.getSize(); i++)
                    {
                        result[i] = this.data[offset + i];
                    }
                    return result;
                }
            }
            return null;
        }

        public void setVertexComponent(int pos, BCVertexComponent component)
        {
            this.setVertex(pos, new BCVertexComponent[] { component });
        }

        /// <summary>
        /// Builds one component per usage in prototype order, each holding a copy of its floats,
        /// and returns null for an out-of-range slot.
        /// </summary>
        public BCVertexComponent[] getVertex(int pos)
        {
            if (pos < (this.data.Length / this.prototype.getSize()))
            {
                BCVertexComponent[] result = new BCVertexComponent[this.prototype.usages.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i].data = this.getVertexComponent(pos, this.prototype.usages[i]);
                    result[i].usage = this.prototype.usages[i];
                }
                return result;
            }
            return null;
        }

        public object getVertices()
        {
            return this.data;
        }

        public VertexBuffer createVertexBuffer(GraphicsDevice device)
        {
            // The VertexBuffer size is given in bytes, four per float.
            this.buffer = new VertexBuffer(device, this.data.Length * 4, BufferUsage.WriteOnly);
            this.buffer.SetData<float>(this.data);
            return this.buffer;
        }

        public VertexElement[] getVertexElements()
        {
            return this.prototype.getVertexElements();
        }

        public VertexDeclaration getVertexDeclaration(GraphicsDevice device)
        {
            return this.prototype.getDeclaration(device);
        }

        public int getVertexSizeInBytes()
        {
            return this.prototype.getSizeInBytes();
        }
    }
}
