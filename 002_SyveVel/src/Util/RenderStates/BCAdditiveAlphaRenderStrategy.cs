/*
 * Render-state strategy for additive particle drawing. pushImpl saves the device's current
 * point-sprite, blend, depth-write, alpha-test and depth-test states into fields, then sets
 * additive blending. popImpl writes the saved values back. One set of fields holds the saved
 * state, so each push must be matched by a pop before the next push on the same instance, or the
 * earlier saved state is lost.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.RenderStates
{
    /// <summary>
    /// Render state strategy that allows to draw particles with additive blending.
    /// </summary>
    public class BCAdditiveAlphaRenderStrategy : BCRenderStateSetStrategy
    {
        /// <summary>
        /// Strategy name.
        /// </summary>
        public const string NAME = "RSAddAlpha";

        //Point sprite state.
        private bool pointSpriteEnable;
        /// <summary>
        /// These fields hold the values read in pushImpl until popImpl restores them.
        /// </summary>
        private float pointSizeMax;
        //Blend state.
        private bool alphaBlendEnable;
        private BlendFunction alphaBlendOperation;
        private Blend sourceBlend;
        private Blend destinationBlend;
        //Depth state.
        private bool depthBufferWriteEnable;
        //Alpha test state.
        private bool alphaTestEnable;
        private CompareFunction alphaFunction;
        private int referenceAlpha;
        //Depth buffer state.
        private bool depthBufferEnable;


        //Template methods.
        public override string getName()
        {
            return NAME;
        }

        /// <summary>
        /// Pushes the additive blending render state specified.
        /// </summary>
        /// <param name="device"></param>
        protected override void pushImpl(GraphicsDevice device)
        {
            //Store old states.
            pointSpriteEnable = device.RenderState.PointSpriteEnable;
            pointSizeMax = device.RenderState.PointSizeMax;

            alphaBlendEnable = device.RenderState.AlphaBlendEnable;
            alphaBlendOperation = device.RenderState.AlphaBlendOperation;
            sourceBlend = device.RenderState.SourceBlend;
            destinationBlend = device.RenderState.DestinationBlend;

            depthBufferWriteEnable = device.RenderState.DepthBufferWriteEnable;

            alphaTestEnable = device.RenderState.AlphaTestEnable;
            alphaFunction = device.RenderState.AlphaFunction;
            referenceAlpha = device.RenderState.ReferenceAlpha;

            depthBufferEnable = device.RenderState.DepthBufferEnable;

            //Set new ones
            device.RenderState.PointSpriteEnable = true;
            // Point sprites are enabled with a maximum size of 256, so particles can be drawn as
            // point sprites up to that size.
            device.RenderState.PointSizeMax = 256;

            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.AlphaBlendOperation = BlendFunction.Add;
            // One/One with Add makes the result source plus destination. Overlapping particles
            // therefore brighten, and draw order does not change the result.
            device.RenderState.SourceBlend = Blend.One;
            device.RenderState.DestinationBlend = Blend.One;

            // Depth writes are turned off so particles do not hide one another. Depth testing
            // stays on below, so opaque geometry still hides them.
            device.RenderState.DepthBufferWriteEnable = false;

            // Alpha test Greater than 0 discards fully transparent pixels.
            device.RenderState.AlphaTestEnable = true;
            device.RenderState.AlphaFunction = CompareFunction.Greater;
            device.RenderState.ReferenceAlpha = 0;

            device.RenderState.DepthBufferEnable = true;
        }

        /// <summary>
        /// Pops / restores the previous render state. 
        /// </summary>
        /// <param name="device"></param>
        protected override void popImpl(GraphicsDevice device)
        {
            // Restores exactly the values captured by the most recent pushImpl.
            device.RenderState.PointSpriteEnable = pointSpriteEnable;
            device.RenderState.PointSizeMax = pointSizeMax;

            device.RenderState.AlphaBlendEnable = alphaBlendEnable;
            device.RenderState.AlphaBlendOperation = alphaBlendOperation;
            device.RenderState.SourceBlend = sourceBlend;
            device.RenderState.DestinationBlend = destinationBlend;

            device.RenderState.DepthBufferWriteEnable = depthBufferWriteEnable;

            device.RenderState.AlphaTestEnable = alphaTestEnable;
            device.RenderState.AlphaFunction = alphaFunction;
            device.RenderState.ReferenceAlpha = referenceAlpha;

            device.RenderState.DepthBufferEnable = depthBufferEnable;
        }
    }
}
