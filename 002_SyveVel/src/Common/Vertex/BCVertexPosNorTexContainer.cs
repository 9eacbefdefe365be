/*
 * Keeps a fixed-size array of vertices with a position, a normal and texture coordinates, written
 * either at a given position or in sequence through a cursor, and read back per component or as a
 * whole vertex. init must run first, because every other member uses the array it allocates.
 * addVertex writes through setVertex at the cursor, so the same clearing and bounds rule applies.
 * createVertexBuffer copies the whole array, including slots never written, which hold default
 * values.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    /// <summary>
    /// Fills VertexPosNorTex vertices (position, normal, texture coordinates) from generic
    /// components and turns them into a vertex buffer.
    /// </summary>
    public class BCVertexPosNorTexContainer : BCVertexContainer
    {
        private VertexPosNorTex[] vertices;
        /// <summary>
        /// Cursor for addVertex; it starts at zero and only addVertex moves it.
        /// </summary>
        private int index;

        /// <summary>
        /// Allocates size vertex slots; the count is fixed from here on.
        /// </summary>
        public void init(int size)
        {
            vertices = new VertexPosNorTex[size];
        }

        public int getSize()
        {
            return vertices.Length;
        }

        /// <summary>
        /// Positions past the end are ignored. The vertex is cleared first, so a component that is
        /// not supplied ends up as zero.
        /// </summary>
        public void setVertex(int pos, BCVertexComponent[] components)
        {
            if (pos < vertices.Length)
            {
                vertices[pos] = VertexPosNorTex.init();

                foreach (BCVertexComponent component in components)
                {
                    // Position and normal read data[0] to data[2] and texture reads data[0] and
                    // data[1], so a component needs at least that many floats. If a usage appears
                    // twice in components, the later one wins.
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

                    if (component.usage == BCVertexUsage.TEXTURE)
                    {
                        vertices[pos].tex.X = component.data[0];
                        vertices[pos].tex.Y = component.data[1];
                    }
                }
            }
        }

        public void addVertex(BCVertexComponent[] components)
        {
            setVertex(index, components);
            // The cursor moves even when setVertex ignores the position. With size 4, a fifth
            // addVertex writes nothing and leaves the cursor at 5.
            index++;
        }

        public Object getVertices()
        {
            return vertices;
        }

        public int getVertexSizeInBytes()
        {
            return VertexPosNorTex.sizeInBytes;
        }

        /// <summary>
        /// Returns an empty container of the same vertex type, not a copy of the vertices; init
        /// must be called on it before use.
        /// </summary>
        public BCVertexContainer cloneContainer()
        {
            return new BCVertexPosNorTexContainer();
        }

        public VertexElement[] getVertexElements()
        {
            return VertexPosNorTex.getVertexElements();
        }

        public VertexDeclaration getVertexDeclaration(GraphicsDevice device)
        {
            return VertexPosNorTex.getDeclaration(device);
        }

        public VertexBuffer createVertexBuffer(GraphicsDevice device)
        {
            // The byte size is the vertex count times the vertex size. For example, 4 vertices
            // need 4 * VertexPosNorTex.sizeInBytes bytes.
            VertexBuffer buffer = new VertexBuffer(device, vertices.Length * VertexPosNorTex.sizeInBytes, BufferUsage.WriteOnly);
            buffer.SetData(vertices);
            return buffer;
        }

        public BCVertexUsage[] getVertexUsages()
        {
            // Lists the usages in the same order in which getVertex returns its components.
            return new BCVertexUsage[] { BCVertexUsage.POSITION, BCVertexUsage.NORMAL, BCVertexUsage.TEXTURE };
        }

        /// <summary>
        /// Returns null for any usage other than position, normal or texture.
        /// </summary>
        public float[] getVertexComponent(int pos, BCVertexUsage usage)
        {
            // Unlike setVertex, pos is not checked here, so it must lie within the size given to
            // init or the array index throws.
            if (usage.Equals(BCVertexUsage.POSITION))
            {
                return BCVertexUtil.toFloatArray(vertices[pos].pos);
            }

            if (usage.Equals(BCVertexUsage.NORMAL))
            {
                return BCVertexUtil.toFloatArray(vertices[pos].nor);
            }

            if (usage.Equals(BCVertexUsage.TEXTURE))
            {
                return BCVertexUtil.toFloatArray(vertices[pos].tex);
            }

            return null;
        }

        public void setVertexComponent(int pos, BCVertexComponent data)
        {
            // A component whose usage is not position, normal or texture changes nothing.
            if (data.usage.Equals(BCVertexUsage.POSITION))
            {
                BCVertexUtil.setComponents(ref vertices[pos].pos, data.data);
            }

            if (data.usage.Equals(BCVertexUsage.NORMAL))
            {
                BCVertexUtil.setComponents(ref vertices[pos].nor, data.data);
            }

            if (data.usage.Equals(BCVertexUsage.TEXTURE))
            {
                BCVertexUtil.setComponents(ref vertices[pos].tex, data.data);
            }
        }

        public BCVertexComponent[] getVertex(int pos)
        {
            return new BCVertexComponent[]
                {
                    BCVertexComponent.init(BCVertexUsage.POSITION, BCVertexUtil.toFloatArray(vertices[pos].pos)),
                    BCVertexComponent.init(BCVertexUsage.NORMAL, BCVertexUtil.toFloatArray(vertices[pos].nor)),
                    BCVertexComponent.init(BCVertexUsage.TEXTURE, BCVertexUtil.toFloatArray(vertices[pos].tex))
                };
        }
    }
}
