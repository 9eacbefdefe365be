/*
 * Base for menu components drawn as a texture, all registered with the shared
 * BCTextureComponentDrawer instance. The tint blends between the unselected and selected colours
 * by selection status. The preferred size comes from the fully selected texture, shrunk to fit the
 * viewport while keeping its aspect ratio, and is returned as a fraction of the viewport size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Menu.Texture
{
    public abstract class BCTextureComponent : BCComponent
    {
        protected Color selectedColor;
        protected Color unselectedColor;

        public BCTextureComponent(float selectionRate, float unselectionRate, Color selectedColor, Color unselectedColor)
            : base(BCTextureComponentDrawer.instance, selectionRate, unselectionRate)
        {
            this.selectedColor = selectedColor;
            this.unselectedColor = unselectedColor;
        }
        public void setSelectedColor(Color selectedColor)
        {
            this.selectedColor = selectedColor;
        }
        public void setUnselectedColor(Color unselectedColor)
        {
            this.unselectedColor = unselectedColor;
        }
        public abstract Texture2D getTexture(float selectionStatus);
        public override Vector2 getRelativePreferredSize(Viewport defaultViewport)
        {
            Color color;
            Texture2D texture;
            // Size is measured from the texture shown at full selection, status 1.0.
            getDrawData(1.0f, out color, out texture);

            int textureWidth = texture.Width;
            int textureHeight = texture.Height;
            return getRelativePreferredSize(textureWidth, textureHeight, defaultViewport);
        }
        /// <summary>
        /// Example: a 1600x400 texture on an 800x600 viewport has aspect 4; the width clamps to 800
        /// and the height becomes 200, which fits, so the result is (1.0, 0.333).
        /// </summary>
        protected Vector2 getRelativePreferredSize(int textureWidth, int textureHeight, Viewport defaultViewport)
        {
            //preserve the texture size aspect ratio
            float aspectRatio = (float)textureWidth / (float)textureHeight;

            if (textureWidth > defaultViewport.Width)
            {
                textureWidth = defaultViewport.Width;
                textureHeight = (int)((float)textureWidth / aspectRatio);
            }
            // Runs after the width fit so tall textures also shrink, with width recomputed from
            // the aspect ratio.
            if (textureHeight > defaultViewport.Height)
            {
                textureHeight = defaultViewport.Height;
                textureWidth = (int)((float)textureHeight * aspectRatio);
            }

            return new Vector2((float)textureWidth / (float)defaultViewport.Width, (float)textureHeight / (float)defaultViewport.Height);
        }
        public void getDrawData(float selectionStatus, out Color color, out Texture2D texture)
        {
            color = Color.White;
            // Each channel is a linear blend, e.g. status 0.25 with selected R 200 and unselected
            // R 100 gives 200*0.25 + 100*0.75 = 125; the byte cast truncates, so the status should
            // stay in [0, 1].
            color.R = (byte)(selectedColor.R * selectionStatus + unselectedColor.R * (1 - selectionStatus));
            color.G = (byte)(selectedColor.G * selectionStatus + unselectedColor.G * (1 - selectionStatus));
            color.B = (byte)(selectedColor.B * selectionStatus + unselectedColor.B * (1 - selectionStatus));
            color.A = (byte)(selectedColor.A * selectionStatus + unselectedColor.A * (1 - selectionStatus));

            texture = getTexture(selectionStatus);
        }
    }
    
}
