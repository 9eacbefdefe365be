/*
 * Lays out a single child in the rectangle it is given. The child keeps the X,Y position, but its
 * width and height are capped at a fixed relative size. If the child is a container, layout then
 * recurses into it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SyveVel.Util.Menu.Container.LayoutManager {
    public class BCFixedLayoutManager : BCLayoutManager {
        private Vector2 relativeFixedSize;
        private BCComponentData component;

        public BCFixedLayoutManager(Vector2 relativeFixedSize) {
            this.relativeFixedSize = relativeFixedSize;
        }

        public override void clear() {
            component = null;
        }

        public override void addComponent(BCComponentData componentData) {
            // Only one component is held, and each call replaces the previous one;
            // layoutComponents needs a component added since the last clear.
            this.component = componentData;
        }

        public override void layoutComponents(Microsoft.Xna.Framework.Graphics.Viewport mainViewport, Vector4 relativeCoordinates) {
            this.component.relativeCoordinates = relativeCoordinates;
            // Example: an offered width of 0.8 with a fixed width of 0.5 gives 0.5, while an
            // offered 0.3 stays 0.3, so the child never grows past the space offered.
            this.component.relativeCoordinates.Z = Math.Min(relativeCoordinates.Z, relativeFixedSize.X);
            this.component.relativeCoordinates.W = Math.Min(relativeCoordinates.W, relativeFixedSize.Y);
            
            if(component.component is BCContainer) {
                ((BCContainer)component.component).layoutComponents(mainViewport, component.relativeCoordinates);
            }
        }

        public override Vector2 getRelativePreferedSize(Microsoft.Xna.Framework.Graphics.Viewport mainViewport) {
            return relativeFixedSize;
        }
    }
    
}
