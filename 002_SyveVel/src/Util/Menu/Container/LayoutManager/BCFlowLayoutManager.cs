/*
 * Lays its components out in a single row or column, one after another, in the order they were
 * added. Positions are written into each component's relativeCoordinates as X, Y, Z, W, with Z and
 * W set to the preferred size. The arithmetic treats X and Y as centres and sizes as half-extents,
 * which is why offsets are doubled. A first pass stacks the components from the container's X and
 * Y and totals their sizes. A second pass shifts every component by the alignment, which needs
 * that total, and then lays out nested containers.
 */
using SyveVel.Util;
using SyveVel.Util.Menu.Container.LayoutManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace SyveVel.Util.Menu.Container.LayoutManager
{
    public class BCFlowLayoutManager : BCLayoutManager
    {
        /// <summary>
        /// Alignment values; CENTERED and RIGHT are aliases of the centred and reversed values.
        /// </summary>
        public const int FORWARD_ALIGNMENT = 0;
        public const int CENTERED_ALIGNMENT = 1;
        public const int REVERSED_ALIGNMENT = 2;
        public const int CENTERED = CENTERED_ALIGNMENT;
        public const int RIGHT = REVERSED_ALIGNMENT;
        public const int HORIZONTAL_DIRECTION = 0;
        public const int VERTICAL_DIRECTION = 1;
        private int direction;
        /// <summary>
        /// The parameterless constructor uses centred alignment and horizontal direction.
        /// </summary>
        private int alignment = 1;
        private BCPooledLinkedList<BCComponentData> components = new BCPooledLinkedList<BCComponentData>();

        public BCFlowLayoutManager(int alignment, int direction)
        {
            this.alignment = alignment;
            this.direction = direction;
        }

        public BCFlowLayoutManager() : this(1, 0)
        {
        }

        public BCFlowLayoutManager(int alignment) : this(alignment, 0)
        {
        }

        public void setAlignment(int alignment)
        {
            this.alignment = alignment;
        }

        public void setDirection(int direction)
        {
            this.direction = direction;
        }

        public override void clear()
        {
            this.components.clear();
        }

        public override void addComponent(BCComponentData componentData)
        {
            this.components.AddLast(componentData);
        }

        public override void layoutComponents(Viewport mainViewport, Vector4 relativeCoordinates)
        {
            // Running size: along the flow axis it sums preferred sizes, and across it keeps the
            // largest.
            Vector2 zero = Vector2.Zero;
            for (LinkedListNode<BCComponentData> node = this.components.First(); node != null; node = node.Next)
            {
                Vector2 relativePreferredSize = node.Value.component.getRelativePreferredSize(mainViewport);

                if (this.direction == 0)
                {
                    // Horizontal: X = start + 2 × width so far + own width. With a start X of 0
                    // and widths 0.2 and 0.4, the items get X 0.2 and 0.8, and the total becomes
                    // 0.6.
                    node.Value.relativeCoordinates = new Vector4(relativeCoordinates.X + (zero.X * 2f) + relativePreferredSize.X, relativeCoordinates.Y, relativePreferredSize.X, relativePreferredSize.Y);
                    zero.X += relativePreferredSize.X;

                    if (zero.Y < relativePreferredSize.Y)
                    {
                        zero.Y = relativePreferredSize.Y;
                    }
                }
                else
                {
                    // Vertical: items go downward from Y, each offset by twice the height so far
                    // plus its own height.
                    node.Value.relativeCoordinates = new Vector4(relativeCoordinates.X, relativeCoordinates.Y - (zero.Y * 2f) - relativePreferredSize.Y, relativePreferredSize.X, relativePreferredSize.Y);
                    zero.Y += relativePreferredSize.Y;

                    if (zero.X < relativePreferredSize.X)
                    {
                        zero.X = relativePreferredSize.X;
                    }
                }
            }
            // This pass runs only after the totals are known. Alignment values other than 0, 1 and
            // 2 leave the first-pass positions unchanged.
            for (LinkedListNode<BCComponentData> node = this.components.First(); node != null; node = node.Next)
            {
                if (this.direction == 0)
                {
                    if (this.alignment == 0)
                    {
                        // Forward: with a container Z of 1, the example's X values become -0.8 and
                        // -0.2, putting the first item's left edge at -1.
                        node.Value.relativeCoordinates.X -= relativeCoordinates.Z;
                    }
                    if (this.alignment == 1)
                    {
                        // Centred: subtracting the total 0.6 gives X -0.4 and 0.2, so the row
                        // spans -0.6 to 0.6 around the container's X.
                        node.Value.relativeCoordinates.X -= zero.X;
                    }
                    if (this.alignment == 2)
                    {
                        // Reversed: with Z of 1, the last item's X becomes 0.8 + 1 - 1.2 = 0.6, so
                        // its right edge sits at 1.
                        node.Value.relativeCoordinates.X += relativeCoordinates.Z - (zero.X * 2f);
                    }
                }
                else
                {
                    if (this.alignment == 0)
                    {
                        // The vertical cases mirror the horizontal ones with the signs flipped,
                        // since the column grows downward.
                        node.Value.relativeCoordinates.Y += relativeCoordinates.W;
                    }
                    if (this.alignment == 1)
                    {
                        node.Value.relativeCoordinates.Y += zero.Y;
                    }
                    if (this.alignment == 2)
                    {
                        node.Value.relativeCoordinates.Y -= relativeCoordinates.W - (zero.Y * 2f);
                    }
                }

                // Nested containers are laid out only after their own coordinates are final.
                if (node.Value.component is BCContainer)
                {
                    ((BCContainer) node.Value.component).layoutComponents(mainViewport, node.Value.relativeCoordinates);
                }
            }
        }

        /// <summary>
        /// Computes the same totals as the first layout pass without writing positions; an empty
        /// list gives zero.
        /// </summary>
        public override Vector2 getRelativePreferedSize(Viewport mainViewport)
        {
            Vector2 zero = Vector2.Zero;
            for (LinkedListNode<BCComponentData> node = this.components.First(); node != null; node = node.Next)
            {
                Vector2 relativePreferredSize = node.Value.component.getRelativePreferredSize(mainViewport);
                if (this.direction == 0)
                {
                    zero.X += relativePreferredSize.X;
                    if (zero.Y < relativePreferredSize.Y)
                    {
                        zero.Y = relativePreferredSize.Y;
                    }
                }
                else
                {
                    zero.Y += relativePreferredSize.Y;
                    if (zero.X < relativePreferredSize.X)
                    {
                        zero.X = relativePreferredSize.X;
                    }
                }
            }
            return zero;
        }
    }
}
