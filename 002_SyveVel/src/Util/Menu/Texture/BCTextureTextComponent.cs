/*
 * Menu component that renders a text string into a texture for its base class to draw. setMessage
 * turns the key into text through the resource manager, or uses the key itself, measures it with
 * the font, and asks BCTextureTextUtil to build the texture with this object as listener.
 * onTextureReady then swaps the new texture in. getTexture ignores selection status and returns
 * null until the first texture arrives.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Util;
using System.Resources;

namespace SyveVel.Util.Menu.Texture
{
    public class BCTextureTextComponent : BCTextureComponent, BCTextureReadyListener
    {
        private GraphicsDevice device;
        private ResourceManager resourceManager;
        private SpriteFont font;
        private Microsoft.Xna.Framework.Graphics.Texture2D messageTexture;
        private Vector2 size;

        public BCTextureTextComponent(GraphicsDevice device, SpriteFont font, ResourceManager resourceManager, Color selectedColor, Color unselectedColor, String messageKey, float selectionRate, float unselectionRate) :
            base(selectionRate, unselectionRate, selectedColor, unselectedColor)
        {
            this.device = device;
            this.resourceManager = resourceManager;
            this.font = font;

            // Must follow the field assignments, because setMessage uses device, font and
            // resourceManager.
            setMessage(messageKey);
        }

 
        /// <summary>
        /// Replaces the text; the old texture stays in use until onTextureReady delivers
        /// the new one, and is disposed then.
        /// </summary>
        public void setMessage(String messageKey)
        {
            String message;

            if(resourceManager!=null)
            {
                message = resourceManager.GetString(messageKey);
            }else
            {
                // Without a resource manager the key is shown verbatim as the text.
                message = messageKey;
            }

            // size is stored at request time, so the preferred size already reflects the new text
            // before its texture arrives.
            size = font.MeasureString(message);
            BCTextureTextUtil.createTextureMessage(size, 0, message, device, font, this, null);
        }

        public override Vector2 getRelativePreferredSize(Viewport defaultViewport)
        {
            // The measured float size is truncated to whole pixels.
            return getRelativePreferredSize((int)size.X, (int)size.Y, defaultViewport);
        }

        public override Microsoft.Xna.Framework.Graphics.Texture2D getTexture(float selectionStatus)
        {
            return messageTexture;
        }

        public void onTextureReady(object extraInfo, Microsoft.Xna.Framework.Graphics.Texture2D texture)
        {
            // Skips disposal when the same texture object is delivered again, so the texture being
            // kept is never disposed.
            if (messageTexture != null && messageTexture != texture)
                messageTexture.Dispose();

            messageTexture = texture;
        }
    }
}
