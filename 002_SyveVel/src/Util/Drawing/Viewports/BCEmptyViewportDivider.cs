using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Drawing.Viewports
{
    /// <summary>
    /// Defines a divisor of viewports, that actually does nothing.
    /// </summary>
    public class BCEmptyViewportDivider : BCViewportDivider
    {
        /// <summary>
        /// Divides a viewport doing absolutelly nothing.
        /// </summary>
        /// <param name="viewport">The viewport to divide.</param>
        /// <param name="halfSeparationInPixels">The actual separation between the viewports.</param>
        /// <param name="halfSeparationInTexture">The actual separation in texture coordinates.</param>
        public override void divideViewport(BCViewport viewport, int halfSeparationInPixels, Vector2 halfSeparationInTexture)
        {
            //empty method, da!
        }
    }
}
