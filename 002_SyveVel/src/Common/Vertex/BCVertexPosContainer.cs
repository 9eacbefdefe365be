/*
 * Stores position-only vertices in a fixed-size array behind the BCVertexContainer interface. init
 * must run first to size the array; addVertex then fills slots in order through setVertex, which
 * keeps only the POSITION component. The array is later uploaded whole into a GPU vertex buffer,
 * or read back one vertex at a time as float component arrays.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyveVel.Common.Vertex
{
    public class BCVertexPosContainer : BCVertexContainer
    {
        VertexPos[] vertices;
        /// <summary>
        /// Next slot addVertex will fill; it starts at zero and init does not reset it.
        /// </summary>
        int index;

        public void init(int size)
        {
            
            vertices = new VertexPos[size];
        }

        public int getSize()
        {
            return vertices.Length;
        }

        public void setVertex(int pos, BCVertexComponent[] components)
        {
            // Positions at or past the array length are silently ignored, while a negative pos
            // throws on the array access.
            if (pos < vertices.Length)
            {
                // The slot is reset first, so a vertex given no POSITION component keeps the
                // VertexPos.init() value.
                vertices[pos] = VertexPos.init();
                foreach (BCVertexComponent component in components)
                {
                    if (component.usage == BCVertexUsage.POSITION)
                    {
                        vertices[pos].pos.X = component.data[0];
                        vertices[pos].pos.Y = component.data[1];
                        vertices[pos].pos.Z = component.data[2];
                        // Only the first POSITION component is used and it must hold at least
                        // three floats.
                        return;
                    }
                }
            }
        }

        public void addVertex(BCVertexComponent[] components)
        {
            setVertex(index, components);
            // index advances even when setVertex ignored the call, so once the array is full every
            // further add is dropped.
            index++;
        }

        public object getVertices()
        {
            return vertices;
        }

        public int getVertexSizeInBytes()
        {
            return VertexPos.sizeInBytes;
        }

        public BCVertexContainer cloneContainer()
        {
            // Returns a new, uninitialised container of the same kind; no vertices are copied.
            return new BCVertexPosContainer();
        }

        public VertexElement[] getVertexElements()
        {
            return VertexPos.getVertexElements();
        }

        public VertexDeclaration getVertexDeclaration(GraphicsDevice device)
        {
            return VertexPos.getDeclaration(device);
        }

        public VertexBuffer createVertexBuffer(GraphicsDevice device)
        {
            // Byte size is vertex count times the per-vertex size, e.g. 4 vertices need four times
            // VertexPos.sizeInBytes.
            VertexBuffer toret = new VertexBuffer(device, vertices.Length * VertexPos.sizeInBytes, BufferUsage.None);
            toret.SetData(vertices);
            return toret;
        }

        public BCVertexUsage[] getVertexUsages()
        {
            return new BCVertexUsage[] { BCVertexUsage.POSITION };
        }

        public float[] getVertexComponent(int pos, BCVertexUsage usage)
        {
            if (usage.Equals(BCVertexUsage.POSITION))
                return BCVertexUtil.toFloatArray(vertices[pos].pos);
            // Any usage other than POSITION yields null.
            return null;
        }

        public void setVertexComponent(int pos, BCVertexComponent data)
        {
            // Components of any other usage are ignored.
            if (data.usage.Equals(BCVertexUsage.POSITION))
                BCVertexUtil.setComponents(ref vertices[pos].pos, data.data);
        }

        public BCVertexComponent[] getVertex(int pos)
        {
            return new BCVertexComponent[]{BCVertexComponent.init(BCVertexUsage.POSITION, BCVertexUtil.toFloatArray(vertices[pos].pos))};
        }
    }
}
