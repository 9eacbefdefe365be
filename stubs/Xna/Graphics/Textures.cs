// Stand-in for XNA Framework 3.1: textures (skeleton; filled in by the graphics part).
namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture : System.IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; protected set; }
        public void Dispose() { }
    }

    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) { GraphicsDevice = graphicsDevice; Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class SpriteFont
    {
        // The content reader (game part) makes fonts with this constructor: "SpriteFont <lineSpacing> <glyphWidth>".
        internal SpriteFont(int lineSpacing, float glyphWidth) { LineSpacing = lineSpacing; GlyphWidth = glyphWidth; }
        public int LineSpacing { get; set; }
        internal float GlyphWidth { get; private set; }
    }
}
