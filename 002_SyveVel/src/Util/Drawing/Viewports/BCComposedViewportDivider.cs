/*
 * Applies a chain of viewport dividers level by level: the first divider splits the given
 * viewport, the second splits each child that split left, and so on, so the array order gives the
 * split used at each depth of the viewport tree.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using SyveVel.Util.Drawing.Viewports;
namespace SyveVel.Util.Drawing.Viewports
{
    public class BCComposedViewportDivider : BCViewportDivider
    {
        private BCViewportDivider[] dividers;

        public BCComposedViewportDivider(params BCViewportDivider[] dividers)
        {
            this.dividers = dividers;
        }

        public override void divideViewport(BCViewport viewport, int halfSeparationInPixels, Vector2 halfSeparationInTexture)
        {
            divideViewportRecursively(0, viewport, halfSeparationInPixels, halfSeparationInTexture);
        }

        /// <summary>
        /// The divider index doubles as the tree depth, and recursion stops once it reaches
        /// dividers.Length; with two dividers, only the root and its direct children are split.
        /// </summary>
        private void divideViewportRecursively(int divider, BCViewport viewport, int halfSeparationInPixels, Vector2 halfSeparationInTexture)
        {
            if (divider < dividers.Length)
            {
                dividers[divider].divideViewport(viewport, halfSeparationInPixels, halfSeparationInTexture);

                divider++;
                // Children are read after this depth's divider has run, so the walk covers
                // whatever children that call left on the viewport.
                for (int i = 0; i < viewport.children.Length; i++)
                {
                    divideViewportRecursively(divider, viewport.children[i], halfSeparationInPixels, halfSeparationInTexture);
                }
            }
        }
    }
}
