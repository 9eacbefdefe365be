/*
 * Dividers split a BCViewport into child viewports. BCTreeViewportDivider chains them into a
 * binary tree. It applies its own divider to the viewport, then takes the viewport's last
 * descendants. The first of these goes to firstDivider and the one after it to secondDivider, and
 * each recursion passes along the same pixel and texture separation values.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyveVel.Util.Drawing.Viewports
{
    /// <summary>
    /// Része a a vágási terület osztó fával.
    /// </summary>
    public abstract class BCViewportDivider
    {
        /// <summary>
        ///축을 기준으로 두개로 나눠지는 viewport
        /// </summary>
        /// <param name="viewport"></param>
        public abstract void divideViewport(BCViewport viewport, int halfSeparationInPixels, Vector2 halfSeparationInTexture);
    }

    /// <summary>
    /// 분할 트리에 사용.
    /// </summary>
    public class BCTreeViewportDivider : BCViewportDivider
    {
        public BCViewportDivider divider;
        public BCTreeViewportDivider firstDivider;
        public BCTreeViewportDivider secondDivider;

        public BCTreeViewportDivider(BCViewportDivider divider, BCTreeViewportDivider firstDivider, BCTreeViewportDivider secondDivider) : base()
        {
            this.divider = divider;
            this.firstDivider = firstDivider;
            this.secondDivider = secondDivider;
        }

        public override void divideViewport(BCViewport viewport, int halfSeparationInPixels, Vector2 halfSeparationInTexture)
        {
            // When divider is null the viewport is left whole, and firstDivider and secondDivider
            // are not used even if they are set.
            if (divider != null)
            {
                divider.divideViewport(viewport, halfSeparationInPixels, halfSeparationInTexture);
                BCPooledLinkedList<BCViewport> lastViewports = viewport.getLastDecentants();

                if (firstDivider != null)
                {
                    firstDivider.divideViewport(lastViewports.First().Value, halfSeparationInPixels, halfSeparationInTexture);
                }

                if (secondDivider != null)
                {
                    secondDivider.divideViewport(lastViewports.First().Next.Value, halfSeparationInPixels, halfSeparationInTexture);
                }
            }
        }
    }
}
