/*
 * Lays out a single child as a square whose side is the viewport's shorter side minus a pixel
 * offset. The side is given as fractions of the viewport's width and height, so the area stays
 * square in pixels on a non-square screen, and a child that is itself a container is laid out in
 * turn inside that area.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace SyveVel.Util.Menu.Container.LayoutManager
{
    public class BCCenteredSquareLayoutManager: BCLayoutManager
    {

        private BCComponentData component;

        private int offsetInPixels;

        public BCCenteredSquareLayoutManager(int offsetInPixels)
        {
            this.offsetInPixels = offsetInPixels;
        }

        public override void clear()
        {
            component = null;
        }

        public override void addComponent(BCComponentData componentData)
        {
            // Only one component is held, and adding another replaces the previous one.
            component = componentData;            
        }

        public override void layoutComponents(Viewport mainViewport, Vector4 relativeCoordinates)
        {
            
            Vector2 preferedRelativeSize = getRelativePreferedSize(mainViewport);

            component.relativeCoordinates = relativeCoordinates;
            // Only the parent's relative width and height (Z and W) are scaled by the preferred
            // fractions; X and Y keep the parent's origin, so the square is anchored at the
            // parent's corner.
            component.relativeCoordinates.Z = preferedRelativeSize.X * relativeCoordinates.Z;
            component.relativeCoordinates.W = preferedRelativeSize.Y * relativeCoordinates.W;

            if (component.component is BCContainer)
            {
                ((BCContainer)component.component).layoutComponents(mainViewport, component.relativeCoordinates);
            }
        }

        /// <summary>
        /// Example: an 800x600 viewport with an offset of 40 gives a 560-pixel side, returned as
        /// (560/800, 560/600) = (0.7, 0.9333).
        /// </summary>
        public override Vector2 getRelativePreferedSize(Viewport mainViewport)
        {
            if (mainViewport.Width > mainViewport.Height)
            {
                return new Vector2(
                    (float)(mainViewport.Height - offsetInPixels) / (float)mainViewport.Width,
                    (float)(mainViewport.Height - offsetInPixels) / (float)mainViewport.Height);
            }
            else
            {
                return new Vector2(
                    (float)(mainViewport.Width - offsetInPixels) / (float)mainViewport.Width,
                    (float)(mainViewport.Width - offsetInPixels) / (float)mainViewport.Height);
            }
                 
        }

    }
}
