/*
 * Node of a viewport tree that pairs an XNA viewport with its texture coordinate rectangle;
 * children hold its subdivisions.
 */
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.Drawing.Viewports
{
    public class BCViewport
    {
        public Viewport viewport;
        public Vector4 textureCoords;
        public BCViewport[] children;

        public BCViewport()
        {
        }

        public BCViewport(Viewport viewport, Vector4 textureCoords)
        {
            this.viewport = viewport;
            this.textureCoords = textureCoords;
        }

        /// <summary>
        /// Collects the leaves depth first, visiting children in array order. A node with no
        /// children returns a list holding only itself.
        /// </summary>
        public BCPooledLinkedList<BCViewport> getLastDecentants()
        {
            BCPooledLinkedList<BCViewport> result = new BCPooledLinkedList<BCViewport>();
            this.resolveLastDecendents(result, this);
            return result;
        }

        private void resolveLastDecendents(BCPooledLinkedList<BCViewport> result, BCViewport viewport)
        {
            // Null and empty children arrays both mark a leaf.
            if ((viewport.children == null) || (viewport.children.Length == 0))
            {
                result.AddLast(viewport);
            }
            else
            {
                for (int i = 0; i < viewport.children.Length; i++)
                {
                    this.resolveLastDecendents(result, viewport.children[i]);
                }
            }
        }
    }
}
