/*
 * Holds a fixed-size array of position-and-normal vertices. The array is filled from usage-tagged
 * float components, read back as such components, and uploaded to the graphics device as a vertex
 * buffer. init must run first, because every other member dereferences the array it creates.
 * addVertex appends through an internal cursor, while setVertex, setVertexComponent and getVertex
 * address a slot directly.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    public class BCVertexPosNormalContainer : BCVertexContainer
    {
        private VertexPosNormal[] vertices;
        /// <summary>
        /// This is the next slot addVertex writes. It starts at zero and is never reset, not even
        /// by init.
        /// </summary>
        private int index;

        public void init(int size)
        {
            vertices = new VertexPosNormal[size];
        }

        public int getSize()
        {
            return vertices.Length;
        }

        /// <summary>
        /// Slots at or past the array length are silently skipped. The slot is zeroed first, so a
        /// usage missing from components stays zero. Only the first three floats of a POSITION or
        /// NORMAL component are read, other usages are ignored, and a repeated usage overwrites the
        /// earlier one.
        /// </summary>
        public void setVertex(int pos, BCVertexComponent[] components)
        {
            if (pos < vertices.Length)
            {
                vertices[pos] = VertexPosNormal.init();

                foreach (BCVertexComponent component in components)
                {
                    if (component.usage == BCVertexUsage.POSITION)
                    {
                        vertices[pos].pos.X = component.data[0];
                        vertices[pos].pos.Y = component.data[1];
                        vertices[pos].pos.Z = component.data[2];
                    }

                    if (component.usage == BCVertexUsage.NORMAL)
                    {
                        vertices[pos].nor.X = component.data[0];
                        vertices[pos].nor.Y = component.data[1];
                        vertices[pos].nor.Z = component.data[2];
                    }
                }
            }
        }

        public void addVertex(BCVertexComponent[] components)
        {
            setVertex(index, components);
            // The cursor advances even when setVertex skipped the write, so once the array is full
            // every further add is dropped.
            index++;
        }

        public Object getVertices()
        {
            return vertices;
        }

        public int getVertexSizeInBytes()
        {
            return VertexPosNormal.sizeInBytes;
        }

        /// <summary>
        /// Returns an empty container of the same type; no vertices are copied and init is still
        /// needed.
        /// </summary>
        public BCVertexContainer cloneContainer()
        {
            return new BCVertexPosNormalContainer();
        }

        public VertexElement[] getVertexElements()
        {
            return VertexPosNormal.getVertexElements();
        }

        public VertexDeclaration getVertexDeclaration(GraphicsDevice device)
        {
            return VertexPosNormal.getDeclaration(device);
        }

        public VertexBuffer createVertexBuffer(GraphicsDevice device)
        {
            // The byte size is the vertex count times the 28-byte stride, so 100 vertices take
            // 2800 bytes.
            VertexBuffer buffer = new VertexBuffer(device, vertices.Length * VertexPosNormal.sizeInBytes, BufferUsage.WriteOnly);
            buffer.SetData(vertices);
            return buffer;
        }

        public BCVertexUsage[] getVertexUsages()
        {
            BCVertexUsage[] currentUsages = new BCVertexUsage[2];
            currentUsages[0] = BCVertexUsage.POSITION;
            currentUsages[1] = BCVertexUsage.NORMAL;
            return currentUsages;
        }

        public float[] getVertexComponent(int pos, BCVertexUsage usage)
        {
            if (usage.Equals(BCVertexUsage.POSITION))
            {
                return BCVertexUtil.toFloatArray(vertices[pos].pos);
            }

            if (usage.Equals(BCVertexUsage.NORMAL))
            {
                return BCVertexUtil.toFloatArray(vertices[pos].nor);
            }

            // Any usage other than POSITION or NORMAL gives null.
            return null;
        }

        /// <summary>
        /// Unlike setVertex, this has no bounds check, and the other field of the vertex is kept.
        /// </summary>
        public void setVertexComponent(int pos, BCVertexComponent data)
        {
            if (data.usage.Equals(BCVertexUsage.POSITION))
            {
                BCVertexUtil.setComponents(ref vertices[pos].pos, data.data);
            }

            if (data.usage.Equals(BCVertexUsage.NORMAL))
            {
                BCVertexUtil.setComponents(ref vertices[pos].nor, data.data);
            }
        }

        public BCVertexComponent[] getVertex(int pos)
        {
            return new BCVertexComponent[]
                {
                    BCVertexComponent.init(BCVertexUsage.POSITION,BCVertexUtil.toFloatArray(vertices[pos].pos)),
                    BCVertexComponent.init(BCVertexUsage.NORMAL,BCVertexUtil.toFloatArray(vertices[pos].nor))
                };
        }
    }
}
