// Stand-in for XNA Framework 3.1: vertex and index buffers (they keep their data) and vertex declarations.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : GraphicsResource
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice; SizeInBytes = sizeInBytes; data = new byte[sizeInBytes];
        }
        public int SizeInBytes { get; private set; }
        public void SetData<T>(T[] data) where T : struct { Write(0, data, 0, data.Length); }
        public void GetData<T>(T[] data) where T : struct { Read(0, data, 0, data.Length); }
    }

    public class IndexBuffer : GraphicsResource
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice; SizeInBytes = elementCount * (indexType == typeof(int) ? 4 : 2);
            data = new byte[SizeInBytes];
        }
        public int SizeInBytes { get; private set; }
        public void SetData<T>(T[] data) where T : struct { Write(0, data, 0, data.Length); }
        public void GetData<T>(T[] data) where T : struct { Read(0, data, 0, data.Length); }
    }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
            VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream; Offset = offset; VertexElementFormat = elementFormat; VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage; UsageIndex = usageIndex;
        }
        public short Stream { get; set; }
        public short Offset { get; set; }
        public VertexElementFormat VertexElementFormat { get; set; }
        public VertexElementMethod VertexElementMethod { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }
        public byte UsageIndex { get; set; }
    }

    public class VertexDeclaration : GraphicsResource
    {
        private readonly VertexElement[] elements;
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            GraphicsDevice = graphicsDevice; this.elements = (VertexElement[])elements.Clone();
        }
    }
}
