/*
 * Arranges up to five components in the regions of a border layout. Top and bottom strips span the
 * full width, left and right columns fill the height between them, and center takes what is left.
 * Rectangles are Vector4 values: X and Y hold a center point, Z and W hold half-extents, and Y
 * grows upward. Each region gets its preferred size when the relevant preferred sizes sum to less
 * than the available half-extent, and a proportional share otherwise. Child containers are laid
 * out recursively with the rectangle computed for them.
 */
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Menu.Container.LayoutManager
{
    /// <summary>
    /// The constructor is private, so these five instances are the only positions. A component is
    /// placed by passing one of them as locationData, and the layout matches them by reference.
    /// </summary>
    public class BCBorderLayoutPosition
    {
        private BCBorderLayoutPosition()
        {
        }

        public static BCBorderLayoutPosition TOP = new BCBorderLayoutPosition();
        public static BCBorderLayoutPosition BOTTOM = new BCBorderLayoutPosition();
        public static BCBorderLayoutPosition CENTER = new BCBorderLayoutPosition();
        public static BCBorderLayoutPosition LEFT = new BCBorderLayoutPosition();
        public static BCBorderLayoutPosition RIGHT = new BCBorderLayoutPosition();
    }

    public class BCBorderLayoutManager : BCLayoutManager
    {

        private BCComponentData top;
        private BCComponentData bottom;
        private BCComponentData center;
        private BCComponentData left;
        private BCComponentData right;

        public override void clear()
        {
            this.top = this.bottom = this.center = this.left = this.right = null;
        }

        public override void addComponent(BCComponentData componentData)
        {
            // A second component for the same region replaces the first. A null locationData
            // leaves every slot unchanged, while a value of another type makes the cast throw.
            BCBorderLayoutPosition position = (BCBorderLayoutPosition)componentData.locationData;
            if (position == BCBorderLayoutPosition.TOP)
            {
                this.top = componentData;
            }
            else if (position == BCBorderLayoutPosition.BOTTOM)
            {
                this.bottom = componentData;
            }
            else if (position == BCBorderLayoutPosition.CENTER)
            {
                this.center = componentData;
            }
            else if (position == BCBorderLayoutPosition.LEFT)
            {
                this.left = componentData;
            }
            else if (position == BCBorderLayoutPosition.RIGHT)
            {
                this.right = componentData;
            }
        }

        public override void layoutComponents(Viewport mainViewport, Vector4 relativeCoordinates)
        {
            // Turns the incoming center into the top-left corner: X moves left by the half-width
            // and Y up by the half-height. The Vector4 is a copy, so the caller's rectangle is
            // unchanged. Example: (0.5, 0.5, 0.5, 0.5) becomes corner (0, 1).
            relativeCoordinates.X = relativeCoordinates.X - relativeCoordinates.Z;
            relativeCoordinates.Y = relativeCoordinates.Y + relativeCoordinates.W;
            Vector2 topPrefSize = this.top == null ? Vector2.Zero : this.top.component.getRelativePreferredSize(mainViewport);
            Vector2 bottomPrefSize = this.bottom == null ? Vector2.Zero : this.bottom.component.getRelativePreferredSize(mainViewport);
            Vector2 leftPrefSize = this.left == null ? Vector2.Zero : this.left.component.getRelativePreferredSize(mainViewport);
            Vector2 rightPrefSize = this.right == null ? Vector2.Zero : this.right.component.getRelativePreferredSize(mainViewport);

            float topAndBottomMaxWidth = (float)Math.Max(topPrefSize.X, bottomPrefSize.X);
            float leftPlusRightMaxWidth = leftPrefSize.X + rightPrefSize.X;
            // The preferred size of the whole layout, used only as the divisor when regions must
            // be scaled. Width is the widest of top, bottom and left plus right; height is the
            // taller side column plus the top and bottom heights.
            Vector2 maxPreferred = new Vector2(Math.Max(topAndBottomMaxWidth, leftPlusRightMaxWidth), Math.Max(leftPrefSize.Y, rightPrefSize.Y) + topPrefSize.Y + bottomPrefSize.Y);

            // The fixed order matters. Left, right and center read the heights already chosen for
            // top and bottom, and center also reads the widths chosen for left and right. A region
            // with no component is skipped.
            for (int y = 0; y < 5; y++)
            {
                if (y == 0)
                {
                    if (this.top != null)
                    {
                        this.top.relativeCoordinates.Z = relativeCoordinates.Z;
                        // Uses the preferred height when top and bottom fit together, otherwise a
                        // share of the half-height. Example: preferred heights of 0.4 top, 0.2
                        // bottom and 0.4 for the sides give maxPreferred.Y 1.0, so with W 0.5 the
                        // top gets 0.2 and the bottom 0.1.
                        this.top.relativeCoordinates.W = (topPrefSize.Y + bottomPrefSize.Y < relativeCoordinates.W ? topPrefSize.Y :
                            topPrefSize.Y / maxPreferred.Y * relativeCoordinates.W);
                        // Spans the full width and sits flush with the top edge. With corner (0,
                        // 1), Z 0.5 and half-height 0.1, this gives center (0.5, 0.9).
                        this.top.relativeCoordinates.X = relativeCoordinates.X + this.top.relativeCoordinates.Z;
                        this.top.relativeCoordinates.Y = relativeCoordinates.Y - this.top.relativeCoordinates.W;
                        if (this.top.component is BCContainer)
                        {
                            ((BCContainer)this.top.component).layoutComponents(mainViewport, this.top.relativeCoordinates);
                        }
                    }
                }
                else if (y == 1)
                {
                    if (this.bottom != null)
                    {
                        this.bottom.relativeCoordinates.Z = relativeCoordinates.Z;
                        this.bottom.relativeCoordinates.W = (topPrefSize.Y + bottomPrefSize.Y < relativeCoordinates.W ? bottomPrefSize.Y :
                            bottomPrefSize.Y / maxPreferred.Y * relativeCoordinates.W);
                        this.bottom.relativeCoordinates.X = relativeCoordinates.X + this.bottom.relativeCoordinates.Z;
                        // The bottom edge is the corner Y minus the full height 2W, and adding the
                        // strip's own half-height centers it there. Example: 1 - 1 + 0.1 = 0.1.
                        this.bottom.relativeCoordinates.Y = relativeCoordinates.Y - 2 * relativeCoordinates.W + this.bottom.relativeCoordinates.W;
                        if (this.bottom.component is BCContainer)
                        {
                            ((BCContainer)this.bottom.component).layoutComponents(mainViewport, this.bottom.relativeCoordinates);
                        }
                    }
                }
                else if (y == 2)
                {
                    if (this.left != null)
                    {
                        // Uses the preferred width when both side columns fit together in the
                        // half-width, otherwise scales it by maxPreferred.X in the same way as the
                        // heights.
                        this.left.relativeCoordinates.Z = (leftPlusRightMaxWidth < relativeCoordinates.Z ? leftPrefSize.X :
                            leftPrefSize.X / maxPreferred.X * relativeCoordinates.Z);
                        // Fills the height that top and bottom leave; a missing strip counts as
                        // zero.
                        this.left.relativeCoordinates.W = relativeCoordinates.W - (this.top != null ? this.top.relativeCoordinates.W : 0) -
                            (this.bottom != null ? this.bottom.relativeCoordinates.W : 0);
                        this.left.relativeCoordinates.X = relativeCoordinates.X + this.left.relativeCoordinates.Z;
                        // Sits below the top strip's full height, which is twice its half-height.
                        // Example: a top half-height of 0.1 and its own half-height of 0.3 give Y
                        // = 1 - 0.2 - 0.3 = 0.5.
                        this.left.relativeCoordinates.Y = relativeCoordinates.Y - (this.top != null ? 2 * this.top.relativeCoordinates.W : 0) - this.left.relativeCoordinates.W;
                        if (this.left.component is BCContainer)
                        {
                            ((BCContainer)this.left.component).layoutComponents(mainViewport, this.left.relativeCoordinates);
                        }
                    }
                }
                else if (y == 3)
                {
                    if (this.right != null)
                    {
                        this.right.relativeCoordinates.Z = (leftPlusRightMaxWidth < relativeCoordinates.Z ? rightPrefSize.X :
                            rightPrefSize.X / maxPreferred.X * relativeCoordinates.Z);
                        this.right.relativeCoordinates.W = relativeCoordinates.W - (this.top != null ? this.top.relativeCoordinates.W : 0) -
                            (this.bottom != null ? this.bottom.relativeCoordinates.W : 0);
                        // The right edge is the corner X plus the full width 2Z. Stepping back by
                        // the column's own half-width places it flush on the right.
                        this.right.relativeCoordinates.X = relativeCoordinates.X + 2 * relativeCoordinates.Z - this.right.relativeCoordinates.Z;
                        this.right.relativeCoordinates.Y = relativeCoordinates.Y - (this.top != null ? 2 * this.top.relativeCoordinates.W : 0) - this.right.relativeCoordinates.W;
                        if (this.right.component is BCContainer)
                        {
                            ((BCContainer)this.right.component).layoutComponents(mainViewport, this.right.relativeCoordinates);
                        }
                    }
                }
                else if (y == 4)
                {
                    if (this.center != null)
                    {
                        // The center half-width is what the side columns leave. Example: a parent
                        // half-width of 0.5 with side columns of 0.1 each gives 0.3, and X = 0 +
                        // 0.2 + 0.3 = 0.5.
                        this.center.relativeCoordinates.Z = relativeCoordinates.Z -
                            (this.right != null ? this.right.relativeCoordinates.Z : 0) -
                            (this.left != null ? this.left.relativeCoordinates.Z : 0);
                        this.center.relativeCoordinates.W = relativeCoordinates.W - (this.top != null ? this.top.relativeCoordinates.W : 0) -
                            (this.bottom != null ? this.bottom.relativeCoordinates.W : 0);
                        this.center.relativeCoordinates.X = relativeCoordinates.X +
                            (this.left != null ? 2 * this.left.relativeCoordinates.Z : 0) + this.center.relativeCoordinates.Z;
                        this.center.relativeCoordinates.Y = relativeCoordinates.Y - (this.top != null ? 2 * this.top.relativeCoordinates.W : 0) - this.center.relativeCoordinates.W;
                        if (this.center.component is BCContainer)
                        {
                            ((BCContainer)this.center.component).layoutComponents(mainViewport, this.center.relativeCoordinates);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same formula as maxPreferred in layoutComponents. Width is the larger of the wider strip
        /// and the two side columns together; height is the taller side column plus both strips.
        /// Empty regions count as zero.
        /// </summary>
        public override Vector2 getRelativePreferedSize(Viewport mainViewport)
        {
            Vector2 topPrefSize = this.top == null ? Vector2.Zero : this.top.component.getRelativePreferredSize(mainViewport);
            Vector2 bottomPrefSize = this.bottom == null ? Vector2.Zero : this.bottom.component.getRelativePreferredSize(mainViewport);
            Vector2 leftPrefSize = this.left == null ? Vector2.Zero : this.left.component.getRelativePreferredSize(mainViewport);
            Vector2 rightPrefSize = this.right == null ? Vector2.Zero : this.right.component.getRelativePreferredSize(mainViewport);

            float topAndBottomMaxWidth = (float)Math.Max(topPrefSize.X, bottomPrefSize.X);
            float leftPlusRightMaxWidth = leftPrefSize.X + rightPrefSize.X;
            return new Vector2(Math.Max(topAndBottomMaxWidth, leftPlusRightMaxWidth), Math.Max(leftPrefSize.Y, rightPrefSize.Y) + topPrefSize.Y + bottomPrefSize.Y);
        }
    }
}
