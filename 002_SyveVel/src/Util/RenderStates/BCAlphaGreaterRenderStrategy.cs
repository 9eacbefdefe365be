/*
 * Render-state strategy that turns on alpha testing so only pixels whose alpha exceeds
 * minimumAlpha are drawn, and turns off culling. pushImpl saves the four device states it changes
 * before overriding them, and popImpl restores those saved values. Each push must be paired with a
 * pop, because a second push overwrites the saved state.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyveVel.Util.RenderStates
{
    public class BCAlphaGreaterRenderStrategy : BCRenderStateSetStrategy
    {
        public const string NAME = "RSAlphaGreater";

        private bool alphaTestEnable;
        private CompareFunction alphaFunction;
        private int referenceAlpha;
        private CullMode cullMode;
        /// <summary>
        /// Read at push time on a 0–255 scale; with the strict Greater test, alpha 128 is discarded
        /// and 129 passes.
        /// </summary>
        public int minimumAlpha = 128;

        public override String getName()
        {
            return NAME;
        }

        protected override void pushImpl(GraphicsDevice device)
        {
            alphaTestEnable = device.RenderState.AlphaTestEnable;
            alphaFunction = device.RenderState.AlphaFunction;
            referenceAlpha = device.RenderState.ReferenceAlpha;
            cullMode = device.RenderState.CullMode;

            device.RenderState.AlphaTestEnable = true;
            device.RenderState.AlphaFunction = CompareFunction.Greater;
            device.RenderState.ReferenceAlpha = minimumAlpha;
            // Culling is disabled so that both faces of the alpha-tested geometry get drawn.
            device.RenderState.CullMode = CullMode.None;
        }

        protected override void popImpl(GraphicsDevice device)
        {
            device.RenderState.AlphaTestEnable = alphaTestEnable;
            device.RenderState.AlphaFunction = alphaFunction;
            device.RenderState.ReferenceAlpha = referenceAlpha;
            device.RenderState.CullMode = cullMode;
        }

    }
}
