/*
 * Splits a viewport into top and bottom children with a gap between them, and applies the same
 * split to its texture coordinates. In those coordinates Y is the top edge and W the height. The
 * two children replace the parent's children array, and callers use the single shared instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Drawing.Viewports
{
    public class BCVerticalViewportDivider : BCViewportDivider
    {
        public static BCVerticalViewportDivider instance = new BCVerticalViewportDivider();

        private BCVerticalViewportDivider()
        {
        }

        public override void divideViewport(BCViewport viewport, int halfSeparationInPixels, Vector2 halfSeparationInTexture)
        {
            BCViewport[] children = new BCViewport[2];

            // A height of 600 with halfSeparationInPixels 4 gives 296 per child; integer division
            // drops a pixel from odd heights.
            int vpHeight = viewport.viewport.Height / 2 - halfSeparationInPixels;
            float textHeight = viewport.textureCoords.W / 2 - halfSeparationInTexture.Y;
            
            //up viewport generation.
            for (int i = 0; i < 2; i++)
            {
                children[i] = new BCViewport();
                children[i].viewport = new Viewport();
                children[i].viewport.MaxDepth = viewport.viewport.MaxDepth;
                children[i].viewport.MinDepth = viewport.viewport.MinDepth;
                //set equal size.
                children[i].viewport.X = viewport.viewport.X;
                children[i].viewport.Width = viewport.viewport.Width;

                children[i].viewport.Height = vpHeight;

                children[i].textureCoords = Vector4.Zero;
                //set equal size
                children[i].textureCoords.X = viewport.textureCoords.X;
                children[i].textureCoords.Z = viewport.textureCoords.Z;

                children[i].textureCoords.W = textHeight;
            }

            children[0].viewport.Y = viewport.viewport.Y;
            children[0].textureCoords.Y = viewport.textureCoords.Y;


            children[1].viewport.Y = viewport.viewport.Y + vpHeight + 2 * halfSeparationInPixels;
            // Continuing, the bottom child starts at 296 + 8 = 304. In texture space, a W of 1
            // with half separation 0.01 gives 0.49 per child and a second start of 0.51.
            children[1].textureCoords.Y = viewport.textureCoords.Y + textHeight + 2 * halfSeparationInTexture.Y;

            viewport.children = children;
        }
    }
}
