/*
 * Stacks two components over the same area. Each component's location data puts it in the
 * background or foreground slot, and both receive the parent's full relative coordinates. The
 * preferred size comes from whichever one was chosen at construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace SyveVel.Util.Menu.Container.LayoutManager
{
    public class BCForegrounfAndBackgroundLayoutManager: BCLayoutManager
    {
        private BCComponentData foreground;
        private BCComponentData background;
        private bool useBackgroundSize;

        /// <summary>
        /// By default, the preferred size is taken from the foreground component.
        /// </summary>
        public BCForegrounfAndBackgroundLayoutManager():this(false)
        {
        }

        public BCForegrounfAndBackgroundLayoutManager(bool useBackgroundSize)
        {
            this.useBackgroundSize = useBackgroundSize;
        }

        public override void clear()
        {
            foreground = background = null;
        }

        public override void addComponent(BCComponentData componentData)
        {
            // The tags are matched by reference against the shared instances: data with any other
            // tag is ignored, and a second component with the same tag replaces the first.
            if (componentData.locationData == BCForegroundAndBackgroundType.FOREGROUND)
            {
                foreground = componentData;
            }
            if (componentData.locationData == BCForegroundAndBackgroundType.BACKGROUND)
            {
                background = componentData;
            }
            
        }

        public override void layoutComponents(Viewport mainViewport, Vector4 relativeCoordinates)
        {
            // Both slots must be filled before layout because neither is null-checked; the
            // background is laid out first, and nested containers receive the same rectangle as
            // their parent.
            background.relativeCoordinates = relativeCoordinates;

            if (background.component is BCContainer)
            {
                ((BCContainer)background.component).layoutComponents(mainViewport, relativeCoordinates);
            }

            foreground.relativeCoordinates = relativeCoordinates;

            if (foreground.component is BCContainer)
            {
                ((BCContainer)foreground.component).layoutComponents(mainViewport, relativeCoordinates);
            }
        }

        /// <summary>
        /// This likewise needs the chosen slot to be filled and passes the viewport on to that
        /// component's own preferred-size calculation.
        /// </summary>
        public override Vector2 getRelativePreferedSize(Viewport mainViewport)
        {
            if (useBackgroundSize)
            {
                return background.component.getRelativePreferredSize(mainViewport);
            } else
            {
                return foreground.component.getRelativePreferredSize(mainViewport);
            }
        }
    }
}
