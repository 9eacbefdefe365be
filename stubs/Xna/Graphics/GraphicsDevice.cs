// Stand-in for XNA Framework 3.1: the null graphics device. Nothing is drawn; the device keeps what it is told
// (render states, render target, depth buffer, viewport, buffers) so code reading it back works. Drawn text travels
// with the render target's texture and joins the frame's text when that texture is drawn on the back buffer.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class PresentationParameters
    {
        public int BackBufferWidth = 1280;
        public int BackBufferHeight = 720;
    }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public struct DisplayMode
    {
        internal DisplayMode(int width, int height) { Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public float AspectRatio { get { return (float)Width / Height; } }
    }

    public sealed class GraphicsAdapter
    {
        public static GraphicsAdapter DefaultAdapter { get; } = new GraphicsAdapter();
        // The host's display: 1280x720, wide screen.
        public DisplayMode CurrentDisplayMode { get { return new DisplayMode(1280, 720); } }
        public bool IsWideScreen { get { return CurrentDisplayMode.AspectRatio > 1.6f; } }
    }

    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }
        public float AspectRatio { get { return Height == 0 ? 0f : (float)Width / Height; } }

        // Screen space (pixels, depth between MinDepth and MaxDepth) back to object space (row vectors, as XNA).
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector4 v = Vector4.Transform(new Vector4((source.X - X) / Width * 2f - 1f,
                1f - (source.Y - Y) / Height * 2f, (source.Z - MinDepth) / (MaxDepth - MinDepth), 1f), Matrix.Invert(world * view * projection));
            return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }
    }

    public sealed class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; } = BlendFunction.Add;
        public CompareFunction AlphaFunction { get; set; } = CompareFunction.Always;
        public bool AlphaTestEnable { get; set; }
        public BlendFunction BlendFunction { get; set; } = BlendFunction.Add;
        public ColorWriteChannels ColorWriteChannels { get; set; } = ColorWriteChannels.All;
        public CullMode CullMode { get; set; } = CullMode.CullCounterClockwiseFace;
        public bool DepthBufferEnable { get; set; } = true;
        public CompareFunction DepthBufferFunction { get; set; } = CompareFunction.LessEqual;
        public bool DepthBufferWriteEnable { get; set; } = true;
        public Blend DestinationBlend { get; set; } = Blend.Zero;
        public FillMode FillMode { get; set; } = FillMode.Solid;
        public float PointSizeMax { get; set; } = 64f;
        public bool PointSpriteEnable { get; set; }
        public int ReferenceAlpha { get; set; }
        public int ReferenceStencil { get; set; }
        public float SlopeScaleDepthBias { get; set; }
        public Blend SourceBlend { get; set; } = Blend.One;
        public StencilOperation StencilDepthBufferFail { get; set; } = StencilOperation.Keep;
        public bool StencilEnable { get; set; }
        public StencilOperation StencilFail { get; set; } = StencilOperation.Keep;
        public CompareFunction StencilFunction { get; set; } = CompareFunction.Always;
        public StencilOperation StencilPass { get; set; } = StencilOperation.Keep;
    }

    public sealed class VertexStream
    {
        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride) { VertexBuffer = vb; OffsetInBytes = offsetInBytes; VertexStride = vertexStride; }
    }

    public sealed class VertexStreamCollection
    {
        private readonly VertexStream[] streams = { new VertexStream(), new VertexStream(), new VertexStream(), new VertexStream() };
        public VertexStream this[int index] { get { return streams[index]; } }
    }

    public class GraphicsDevice : IDisposable
    {
        private RenderTarget2D renderTarget;
        // The effect whose pass is begun: its texture parameters' text is drawn by the Draw*Primitives calls.
        internal Effect passEffect;
        // Text drawn on the back buffer this frame (DrawString lines and drawn textures' text), and the text last written out.
        private readonly List<string> frameText = new List<string>();
        private string shownText = "";

        // The graphics device manager (game part) makes the device with this constructor.
        internal GraphicsDevice(PresentationParameters presentationParameters) { PresentationParameters = presentationParameters; Reset(); }
        public PresentationParameters PresentationParameters { get; private set; }
        public DisplayMode DisplayMode { get { return GraphicsAdapter.DefaultAdapter.CurrentDisplayMode; } }
        public RenderState RenderState { get; } = new RenderState();
        public VertexStreamCollection Vertices { get; } = new VertexStreamCollection();
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }
        public Viewport Viewport { get; set; }

        // Back to the back buffer's size: a full viewport and a fresh depth buffer.
        public void Reset()
        {
            int width = PresentationParameters.BackBufferWidth, height = PresentationParameters.BackBufferHeight;
            Viewport = new Viewport { Width = width, Height = height, MaxDepth = 1f };
            DepthStencilBuffer = new DepthStencilBuffer(this, width, height, DepthFormat.Depth24Stencil8);
        }

        // As in XNA, setting a target (null: the back buffer) sets the viewport to its whole size.
        // A target set starts afresh (XNA 3.1 discards its contents), so its texture's text is dropped.
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            this.renderTarget = renderTarget;
            if (renderTarget != null) lock (frameText) renderTarget.GetTexture().text.Clear();
            Viewport = new Viewport { Width = renderTarget != null ? renderTarget.Width : PresentationParameters.BackBufferWidth,
                Height = renderTarget != null ? renderTarget.Height : PresentationParameters.BackBufferHeight, MaxDepth = 1f };
        }

        public RenderTarget GetRenderTarget(int renderTargetIndex) { return renderTarget; }

        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { AddPassText(); }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { AddPassText(); }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
            int[] indexData, int indexOffset, int primitiveCount) where T : struct { AddPassText(); }

        // Text drawn now belongs to the render target's texture, or on the back buffer to this frame.
        private List<string> TargetText() { return renderTarget != null ? renderTarget.GetTexture().text : frameText; }

        // SpriteBatch.DrawString hands its text here.
        internal void AddText(string text)
        {
            lock (frameText) TargetText().Add(text);
        }

        // A texture drawn (SpriteBatch.Draw, or a texture parameter of the begun pass's effect) brings its text along.
        internal void AddText(Texture texture)
        {
            lock (frameText) if (texture != null && texture.text != TargetText()) TargetText().AddRange(texture.text);
        }

        private void AddPassText()
        {
            Effect effect = passEffect;
            if (effect != null) foreach (EffectParameter parameter in effect.Parameters) AddText(parameter.value as Texture);
        }

        // Ends a frame: Game.EndDraw calls it. The frame's text goes to standard output when it differs from the last printed one.
        public void Present()
        {
            string text;
            lock (frameText) { text = string.Join(Environment.NewLine, frameText); frameText.Clear(); }
            if (text.Length == 0 || text == shownText) return;
            shownText = text;
            Console.WriteLine(text);
        }

        public void Dispose() { }
    }
}
