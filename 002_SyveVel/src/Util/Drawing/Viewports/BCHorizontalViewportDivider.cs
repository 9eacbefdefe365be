/*
 * Splits a viewport into left and right children with a gap between them, and applies the same
 * split to its texture coordinates. In those coordinates X is the left edge and Z the width. The
 * two children replace the parent's children array, and callers use the single shared instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Drawing.Viewports
{
    public class BCHorizontalViewportDivider : BCViewportDivider
    {
        public static BCHorizontalViewportDivider instance = new BCHorizontalViewportDivider();

        private BCHorizontalViewportDivider()
        {
        }

        public override void divideViewport(BCViewport viewport, int halfSeparationInPixels, Vector2 halfSeparationInTexture)
        {
            BCViewport[] children = new BCViewport[2];

            // A width of 800 with halfSeparationInPixels 5 gives 395 per child; integer division
            // drops a pixel from odd widths.
            int vpWidth = viewport.viewport.Width / 2 - halfSeparationInPixels;
            float textWidth = viewport.textureCoords.Z / 2 - halfSeparationInTexture.X;
            
            //up viewport generation.
            for(int i=0;i<2;i++){
                children[i] = new BCViewport();
                children[i].viewport = new Viewport();
                children[i].viewport.MaxDepth = viewport.viewport.MaxDepth;
                children[i].viewport.MinDepth = viewport.viewport.MinDepth;
                //set equal size.
                children[i].viewport.Y = viewport.viewport.Y;
                children[i].viewport.Width = vpWidth;

                children[i].viewport.Height = viewport.viewport.Height;

                children[i].textureCoords = Vector4.Zero;
                //set equal size
                children[i].textureCoords.Y = viewport.textureCoords.Y;
                children[i].textureCoords.Z = textWidth;

                children[i].textureCoords.W = viewport.textureCoords.W;
            }

            children[0].viewport.X = viewport.viewport.X;
            children[0].textureCoords.X = viewport.textureCoords.X;


            // Continuing, the right child starts at 395 + 10 = 405 and ends at 800, so the gap
            // equals twice the half separation.
            children[1].viewport.X = viewport.viewport.X + vpWidth + 2 * halfSeparationInPixels;
            children[1].textureCoords.X = viewport.textureCoords.X + textWidth + 2 * halfSeparationInTexture.X;

            viewport.children = children;
        }
    }
}
