/*
 * Render state strategy registered as "RSInvSrcAlpha". pushImpl saves twelve device render states
 * into fields and then sets up point sprites with a maximum size of 256. It also sets source-alpha
 * over inverse-source-alpha additive blending, an alpha test that rejects fully transparent
 * pixels, and depth testing without depth writes. popImpl writes the same twelve saved values
 * back. The saved values live in single fields, so a second pushImpl before popImpl overwrites
 * them.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.RenderStates
{
    public class BCInvSrcAlphaRenderStrategy : BCRenderStateSetStrategy
    {
        public const string NAME = "RSInvSrcAlpha";

        private bool pointSpriteEnable;
        private float pointSizeMax;
        private bool alphaBlendEnable;
        private BlendFunction alphaBlendOperation;
        private BlendFunction blendFunction;
        private Blend sourceBlend;
        private Blend destinationBlend;
        private bool depthBufferWriteEnable;
        private bool alphaTestEnable;
        private CompareFunction alphaFunction;
        private int referenceAlpha;
        private bool depthBufferEnable;

        public override string getName()
        {
            return NAME;
        }

        protected override void pushImpl(GraphicsDevice device)
        {
            // The current states are captured before any are changed, so popImpl can return the
            // device to exactly this state.
            pointSpriteEnable = device.RenderState.PointSpriteEnable;
            pointSizeMax = device.RenderState.PointSizeMax;
            alphaBlendEnable = device.RenderState.AlphaBlendEnable;
            alphaBlendOperation = device.RenderState.AlphaBlendOperation;
            blendFunction = device.RenderState.BlendFunction;
            sourceBlend = device.RenderState.SourceBlend;
            destinationBlend = device.RenderState.DestinationBlend;
            depthBufferWriteEnable = device.RenderState.DepthBufferWriteEnable;
            alphaTestEnable = device.RenderState.AlphaTestEnable;
            alphaFunction = device.RenderState.AlphaFunction;
            referenceAlpha = device.RenderState.ReferenceAlpha;
            depthBufferEnable = device.RenderState.DepthBufferEnable;

            device.RenderState.PointSpriteEnable = true;
            device.RenderState.PointSizeMax = 256;
            device.RenderState.AlphaBlendEnable = true;
            // AlphaBlendOperation and BlendFunction are both set to Add, so the colour and alpha
            // channels blend the same way.
            device.RenderState.AlphaBlendOperation = BlendFunction.Add;
            device.RenderState.BlendFunction = BlendFunction.Add;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            // With depth writes off and the depth test still on, these sprites are hidden behind
            // opaque geometry but do not block anything drawn after them.
            device.RenderState.DepthBufferWriteEnable = false;
            device.RenderState.AlphaTestEnable = true;
            // Only pixels whose alpha is greater than ReferenceAlpha 0 pass, so fully transparent
            // texels are discarded rather than blended.
            device.RenderState.AlphaFunction = CompareFunction.Greater;
            device.RenderState.ReferenceAlpha = 0;
            device.RenderState.DepthBufferEnable = true;
        }

        protected override void popImpl(GraphicsDevice device)
        {
            // Every state changed in pushImpl is restored here. Any state added to pushImpl needs
            // a matching save and restore.
            device.RenderState.PointSpriteEnable = pointSpriteEnable;
            device.RenderState.PointSizeMax = pointSizeMax;
            device.RenderState.AlphaBlendEnable = alphaBlendEnable;
            device.RenderState.AlphaBlendOperation = alphaBlendOperation;
            device.RenderState.BlendFunction = blendFunction;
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
