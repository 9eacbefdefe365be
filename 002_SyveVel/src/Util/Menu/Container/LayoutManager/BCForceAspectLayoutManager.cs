/*
 * Holds one component and fits it inside the given area while keeping the aspect ratio of its
 * preferred size. addComponent replaces any earlier component. Layout and size queries need a
 * component to be set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Menu.Container.LayoutManager
{
    public class BCForceAspectLayoutManager : BCLayoutManager
    {
        private BCComponentData component;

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
            // Width divided by height of the preferred size.
            float num = relativePreferedSize.X / relativePreferedSize.Y;
            // Fits to the available width first, and to the height instead if the height then
            // exceeds W. Example: preferred (2, 1) in Z 0.5 and W 0.2 gives a height of 0.25,
            // which is too tall, so the result is 0.4 by 0.2.
            relativePreferedSize.X = relativeCoordinates.Z;
            relativePreferedSize.Y = relativePreferedSize.X / num;
            if (relativePreferedSize.Y > relativeCoordinates.W)
            {
                relativePreferedSize.Y = relativeCoordinates.W;
                relativePreferedSize.X = relativePreferedSize.Y * num;
            }
            // Keeps the area's X and Y and replaces only Z and W.
            this.component.relativeCoordinates = relativeCoordinates;
            this.component.relativeCoordinates.Z = relativePreferedSize.X;
            this.component.relativeCoordinates.W = relativePreferedSize.Y;
            if (this.component.component is BCContainer)
            {
                ((BCContainer) this.component.component).layoutComponents(mainViewport, this.component.relativeCoordinates);
            }
        }

        public override Vector2 getRelativePreferedSize(Viewport mainViewport)
        {
            return this.component.component.getRelativePreferredSize(mainViewport);
        }
    }
}
