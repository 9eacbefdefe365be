/*
 * Holds a flat list of viewports, with each viewport's texture coordinates kept in a parallel
 * array at the same index. It is built in one of two ways. Either it wraps a single viewport, or a
 * divider splits the main viewport into a tree and the tree's leaves are taken in depth-first
 * order.
 */
using SyveVel.Util;
using SyveVel.Util.Drawing.Viewports;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace SyveVel.Environment.Light.Shadows.Coords.Projection
{
    public class BCViewportManager
    {
        private BCViewport[] viewports;
        private Vector4[] texCoords;

        public BCViewportManager(BCViewport viewport)
        {
            this.viewports = new BCViewport[] { viewport };
            this.texCoords = new Vector4[] { viewport.textureCoords };
        }

        public BCViewportManager(BCViewportDivider viewportDivider, int separationInPixels, Viewport mainViewport)
        {
            // The root covers the full viewport and the full 0..1 texture range.
            BCViewport viewport = new BCViewport(mainViewport, new Vector4(0f, 0f, 1f, 1f));
            // The separation is also passed as a fraction of the viewport: 4 pixels on an 800 by
            // 600 viewport gives (0.005, 0.00667).
            viewportDivider.divideViewport(viewport, separationInPixels, new Vector2(((float) separationInPixels) / ((float) viewport.viewport.Width), ((float) separationInPixels) / ((float) viewport.viewport.Height)));
            BCPooledLinkedList<BCViewport> lastDecentants = viewport.getLastDecentants();
            this.viewports = new BCViewport[lastDecentants.Count()];
            this.texCoords = new Vector4[lastDecentants.Count()];
            LinkedListNode<BCViewport> node = lastDecentants.First();
            // Walks the leaf list once, filling both arrays at the same index.
            for (int i = 0; i < this.texCoords.Length; i++)
            {
                this.viewports[i] = node.Value;
                this.texCoords[i] = node.Value.textureCoords;
                node = node.Next;
            }
        }

        public int getViewportCount()
        {
            return this.viewports.Length;
        }

        public bool getViewportData(int viewportIndex, out BCViewport viewport)
        {
            // Indices at or past the count give false and a null viewport.
            if (viewportIndex < this.viewports.Length)
            {
                viewport = this.viewports[viewportIndex];
                return true;
            }
            viewport = null;
            return false;
        }

        public Vector4[] getTexCoords()
        {
            return this.texCoords;
        }
    }
}
