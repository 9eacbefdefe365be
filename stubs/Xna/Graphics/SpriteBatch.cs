// Stand-in for XNA Framework 3.1: SpriteBatch. Nothing is drawn; DrawString's text and drawn textures' text are handed
// to the device, which writes each frame's text to standard output (see GraphicsDevice.Present).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null) throw new ArgumentNullException("graphicsDevice");
            GraphicsDevice = graphicsDevice;
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { GraphicsDevice.AddText(texture); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { GraphicsDevice.AddText(texture); }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) { GraphicsDevice.AddText(text); }
        public void End() { }
    }
}
