// Stand-in for XNA Framework 3.1: PENDING graphics declarations that the game part needs before the graphics part
// lands. Delete this file at merge; the graphics part owns these types.
namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService { GraphicsDevice GraphicsDevice { get; } }
    public enum DepthFormat { Depth24Stencil8 }
    public enum BufferUsage { None }
    public enum VertexElementFormat { }
    public enum VertexElementMethod { }
    public enum VertexElementUsage { }
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex) { }
    }
    public class VertexDeclaration { public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { } }
    public class VertexBuffer { public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage) { } }
    public class IndexBuffer { public IndexBuffer(GraphicsDevice graphicsDevice, System.Type indexType, int elementCount, BufferUsage usage) { } }
    public class TextureCube : Texture { internal TextureCube(GraphicsDevice graphicsDevice, int size) { } }
}
