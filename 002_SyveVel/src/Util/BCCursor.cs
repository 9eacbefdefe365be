using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;

namespace SyveVel.Util
{
    /**
     * A reusable class to draw active cursors.
     * 
     */
    public class BCCursor
    {
        private GraphicsDevice device;
        private SpriteBatch spriteBatch;
        private Texture2D texture;
        private Vector2 center;
        public Vector2 position;
        private Viewport viewPort;
        /**
         * Constructor for BCCursor.
         * Needs a device to draw and a texture to display.
         */
        public BCCursor(GraphicsDevice device, Texture2D texture)
        {
            this.device = device;
             viewPort = device.Viewport;
            this.texture = texture;
            // Drawing uses this as the origin, so the texture's centre sits on the cursor
            // position.
            center = new Vector2(texture.Width / 2, texture.Height / 2);
            spriteBatch = new SpriteBatch(device);
        }
        /**
         * Updates the viewport where the cursor related to
         */
        public void updateViewport(Viewport viewPort)
        {
            this.viewPort = viewPort;
        }
        /**
         * Draw in cursor position.
         */
        public void draw(GameTime gameTime)
        {
            // SaveState keeps the device's render state as it was, so 3D drawing after the cursor
            // is not affected.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            spriteBatch.Draw(texture, position, null, Color.White, 0f, center, 1.0f, SpriteEffects.None, 0f);
            spriteBatch.End();
        }
        /**
         * Update the cursor's position at given point.
         */
        public void update(int xPos, int yPos)
        {
            // Position is in pixels of the whole screen, the same space Unproject uses with this
            // viewport.
            position.X = xPos;
            position.Y = yPos;
        }
        /**
         * Calculates a ray at cursor's position. 
         * Needs projection and view matrices to calculate the ray.
         */
        public Ray calculateCursorRay(Matrix projectionMatrix, Matrix viewMatrix)
        {
            // Depth 0 and 1 are the near and far planes; unprojecting both gives two points on the
            // picking line.
            Vector3 nearSource = new Vector3(position, 0f);
            Vector3 farSource = new Vector3(position, 1f);
            // Identity world matrix gives points in world space.
            Vector3 nearPoint = viewPort.Unproject(nearSource, projectionMatrix, viewMatrix, Matrix.Identity);
            Vector3 farPoint = viewPort.Unproject(farSource, projectionMatrix, viewMatrix, Matrix.Identity);
            Vector3 direction = farPoint - nearPoint;
            // Direction is normalised, so distances from Ray intersection tests are in world
            // units.
            direction.Normalize();
            return new Ray(nearPoint, direction);
        }
    }
}
