using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Common.Vertex
{
    /// <summary>
    /// This abstraction is used to mask an array of vertex components, a vertex specific array, 
    /// to an array of vertices with associated vertex usages.)
    /// 
    /// This is used in:
    /// 1. Allowing the composer to create new vertices.
    /// 2. Showing the world to some object in memory (=model)
    /// </summary>
    public interface BCVertexContainer
    {
        /// <summary>
        /// Must be called before adding or setting vertices, with the vertex count.
        /// </summary>
        void init(int size);
        int getSize();

        void addVertex(params BCVertexComponent[] components);
        void setVertex(int pos, BCVertexComponent[] components);
        /// <summary>
        /// Returns the vertex-specific array, typed as object so each layout can use its own
        /// struct.
        /// </summary>
        object getVertices();
        int getVertexSizeInBytes();
        VertexElement[] getVertexElements();
        /// <summary>
        /// Declaration and buffer need the device, so they are made on demand.
        /// </summary>
        VertexDeclaration getVertexDeclaration(GraphicsDevice device);
        VertexBuffer createVertexBuffer(GraphicsDevice device);
        BCVertexUsage[] getVertexUsages();
        BCVertexContainer cloneContainer();
        /// <summary>
        /// Reads one component of a vertex, such as position, as a float array.
        /// </summary>
        float[] getVertexComponent(int pos, BCVertexUsage usage); 
        void setVertexComponent(int pos, BCVertexComponent data);
        BCVertexComponent[] getVertex(int pos);
    }
}
