/*
 * Shrinks a single child so that it fills only a share of the space it is given. The same number
 * of pixels is taken from both width and height, worked out from the viewport's shorter dimension,
 * and the result is converted back to relative coordinates before laying out a child container.
 */
using Microsoft.Xna.Framework;

namespace SyveVel.Util.Menu.Container.LayoutManager {
    public class BCPercentageDisplayLayoutManager : BCLayoutManager {
        private BCComponentData component;
        private float displayPercentage;

        public BCPercentageDisplayLayoutManager(float displayPercentage) {
            this.displayPercentage = displayPercentage;
        }

        public override void clear() {
            component = null;
        }

        public override void addComponent(BCComponentData componentData) {
            this.component = componentData;
        }

        public override void layoutComponents(Microsoft.Xna.Framework.Graphics.Viewport mainViewport, Vector4 relativeCoordinates) {
            // Relative sizes are turned into whole pixels here, so any fractional pixels are
            // truncated before the margin is computed.
            int actualSizeX = (int)(relativeCoordinates.Z * mainViewport.Width);
            int actualSizeY = (int)(relativeCoordinates.W * mainViewport.Height);

            int eliminateFromSide;
            // Example: an 800x600 viewport with Z=W=1 and displayPercentage 0.75 is landscape, so
            // the margin is (int)(600*0.25)=150.
            if (mainViewport.Width > mainViewport.Height) { // Landscape
                // focus on height
                eliminateFromSide = (int)(actualSizeY * (1.0f - displayPercentage));
            } else {
                // focus on width
                eliminateFromSide = (int)(actualSizeX * (1.0f - displayPercentage));
            }

            // Taking the same pixel count from both sides keeps equal margins rather than the
            // aspect ratio: the example gives 650x450, which is Z=0.8125 and W=0.75.
            actualSizeX -= eliminateFromSide;
            actualSizeY -= eliminateFromSide;

            this.component.relativeCoordinates = relativeCoordinates;

            this.component.relativeCoordinates.Z = ((float)actualSizeX) / mainViewport.Width;
            this.component.relativeCoordinates.W = ((float)actualSizeY) / mainViewport.Height;

            
            if(component.component is BCContainer) {
                ((BCContainer)component.component).layoutComponents(mainViewport, component.relativeCoordinates);
            }
        }
        
        /// <summary>
        /// Delegates to the child, so a component must have been added before this is called.
        /// </summary>
        public override Vector2 getRelativePreferedSize(Microsoft.Xna.Framework.Graphics.Viewport mainViewport) {
            return component.component.getRelativePreferredSize(mainViewport);
        }
    }
}
