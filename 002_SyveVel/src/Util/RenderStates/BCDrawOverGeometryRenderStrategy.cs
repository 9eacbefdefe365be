/*
 * Render state strategy that lowers the device's slope-scaled depth bias by difference while
 * pushed and restores the saved bias on pop. Geometry drawn while it is pushed gets a biased
 * depth, so it can draw over surfaces at the same depth.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.RenderStates
{
    public class BCDrawOverGeometryRenderStrategy : BCRenderStateSetStrategy
    {
        public const String NAME = "RSDrawOver";

        public float difference;
        private float currentBias;

        public override String getName()
        {
            return NAME;
        }

        public BCDrawOverGeometryRenderStrategy(float difference)
        {
            this.difference = difference;
        }
        protected override void pushImpl(GraphicsDevice device)
        {
            // The previous bias is kept in this instance; the base class ignores a second push
            // while active, so the saved value is not overwritten.
            currentBias = device.RenderState.SlopeScaleDepthBias;
            device.RenderState.SlopeScaleDepthBias = currentBias - difference;
        }
        protected override void popImpl(GraphicsDevice device)
        {
            device.RenderState.SlopeScaleDepthBias = currentBias;
        }
    }
}
