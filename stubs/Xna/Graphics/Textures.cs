// Stand-in for XNA Framework 3.1: graphics resources, textures, render targets, depth buffers and sprite fonts.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; protected set; }
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }

        // The bytes handed to SetData, read back by GetData (a null device keeps data, draws nothing).
        internal byte[] data;

        internal void Write<T>(int offsetInBytes, T[] source, int startIndex, int elementCount) where T : struct
        {
            ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(source, startIndex, elementCount));
            if (data == null || data.Length < offsetInBytes + bytes.Length) Array.Resize(ref data, offsetInBytes + bytes.Length);
            bytes.CopyTo(data.AsSpan(offsetInBytes));
        }

        internal void Read<T>(int offsetInBytes, T[] target, int startIndex, int elementCount) where T : struct
        {
            Span<byte> bytes = MemoryMarshal.AsBytes(new Span<T>(target, startIndex, elementCount));
            bytes.Clear();
            if (data != null && offsetInBytes < data.Length)
                data.AsSpan(offsetInBytes, Math.Min(bytes.Length, data.Length - offsetInBytes)).CopyTo(bytes);
        }
    }

    public abstract class Texture : GraphicsResource
    {
        // The text drawn into it (a render target's texture), shown when it is drawn on the back buffer.
        internal readonly List<string> text = new List<string>();
    }

    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) { GraphicsDevice = graphicsDevice; Width = width; Height = height; Format = SurfaceFormat.Color; }
        internal Texture2D(GraphicsDevice graphicsDevice, int width, int height, SurfaceFormat format) : this(graphicsDevice, width, height) { Format = format; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public SurfaceFormat Format { get; private set; }
        public void GetData<T>(T[] data) where T : struct { Read(0, data, 0, data.Length); }
        public void SetData<T>(T[] data) where T : struct { Write(0, data, 0, data.Length); }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, format) { }
    }

    public class TextureCube : Texture
    {
        // The content reader makes cube maps with this constructor.
        internal TextureCube(GraphicsDevice graphicsDevice, int size) { GraphicsDevice = graphicsDevice; Size = size; }
        public int Size { get; private set; }
    }

    public abstract class RenderTarget : GraphicsResource
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public SurfaceFormat Format { get; protected set; }
    }

    public class RenderTarget2D : RenderTarget
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            GraphicsDevice = graphicsDevice; Width = width; Height = height; Format = format;
            texture = new Texture2D(graphicsDevice, width, height, format);
        }

        // Nothing is drawn, so the texture holds whatever was set on it (zeros at first).
        public Texture2D GetTexture() { return texture; }
    }

    public class DepthStencilBuffer : GraphicsResource
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
        {
            GraphicsDevice = graphicsDevice; Width = width; Height = height; Format = format;
        }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public DepthFormat Format { get; private set; }
    }

    public class SpriteFont
    {
        // The content reader (game part) makes fonts with this constructor: "SpriteFont <lineSpacing> <glyphWidth>".
        internal SpriteFont(int lineSpacing, float glyphWidth) { LineSpacing = lineSpacing; GlyphWidth = glyphWidth; }
        public int LineSpacing { get; set; }
        internal float GlyphWidth { get; private set; }

        // Every glyph has the same size: the longest line's length times the glyph width, the line count times the spacing.
        public Vector2 MeasureString(string text)
        {
            if (text.Length == 0) return new Vector2(0, 0);
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.TrimEnd('\r').Length);
            return new Vector2(longest * GlyphWidth, lines.Length * LineSpacing);
        }
    }
}
