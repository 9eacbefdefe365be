using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Menu.Container.LayoutManager
{
    /// <summary>
    /// Lays out a single component at a fixed relative height, with the width that keeps its
    /// preferred width-to-height ratio, whatever area it is given.
    /// </summary>
    public class BCForceHeightLayoutManager : BCLayoutManager
    {
        private BCComponentData component;
        private float relativeHeight;

        public BCForceHeightLayoutManager(float relativeHeight)
        {
            this.relativeHeight = relativeHeight;
        }

        public override void clear()
        {
            this.component = null;
        }

        public override void addComponent(BCComponentData componentData)
        {
            this.component = componentData;
        }

        public override void layoutComponents(Viewport mainViewport, Vector4 relativeCoordinates)
        {
            Vector2 relativePreferedSize = this.getRelativePreferedSize(mainViewport);
            // Keeps the area's X and Y and replaces only the size, like the aspect layout.
            this.component.relativeCoordinates = relativeCoordinates;
            this.component.relativeCoordinates.Z = relativePreferedSize.X;
            this.component.relativeCoordinates.W = relativePreferedSize.Y;
            if (this.component.component is BCContainer)
            {
                ((BCContainer) this.component.component).layoutComponents(mainViewport, this.component.relativeCoordinates);
            }
        }

        /// <summary>
        /// The forced height, and the width scaled by the same factor; e.g. preferred 0.2 x 0.1
        /// forced to height 0.05 gives 0.1 x 0.05. Throws if no component has been added.
        /// </summary>
        public override Vector2 getRelativePreferedSize(Viewport mainViewport)
        {
            Vector2 relativePreferedSize = this.component.component.getRelativePreferredSize(mainViewport);
            return new Vector2(relativePreferedSize.X * this.relativeHeight / relativePreferedSize.Y, this.relativeHeight);
        }
    }
}
