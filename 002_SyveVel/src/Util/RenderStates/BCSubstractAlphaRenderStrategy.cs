/*
 * A render-state set for subtractive point-sprite particles. pushImpl saves the twelve states it
 * touches, then sets them; popImpl puts the saved values back. Only one saved copy is kept, so
 * every push must be followed by a pop before the next push on the same instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SyveVel.Util.RenderStates
{
    public class BCSubstractAlphaRenderStrategy: BCRenderStateSetStrategy
    {
        public const string NAME = "RSSubAlpha";
        //--------------------- Variables --------------------
        //render state saving
        bool pointSpriteEnable;
        float pointSizeMax;
        bool alphaBlendEnable;
        BlendFunction alphaBlendOperation;
        BlendFunction blendFunction;
        Blend sourceBlend;
        Blend destinationBlend;
        bool depthBufferWriteEnable;
        bool alphaTestEnable;
        CompareFunction alphaFunction;
        int referenceAlpha;
        bool depthBufferEnable;
        
        public override string getName()
        {
          return NAME;
        }

        protected override void pushImpl(GraphicsDevice device)
        {
            //save current render states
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
            
            //set subtractive blending states
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.PointSizeMax = 256;
            // With ReverseSubtract and both blend factors at One, the result is destination minus
            // source. For example, a destination of 0.8 and a source of 0.3 give 0.5, so sprites
            // darken what lies behind them.
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.AlphaBlendOperation = BlendFunction.ReverseSubtract;
            device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
            device.RenderState.SourceBlend = Blend.One;
            device.RenderState.DestinationBlend = Blend.One;
            // The depth test stays on, so sprites hidden behind geometry are not drawn. Depth
            // writes are off, so overlapping sprites do not hide each other.
            device.RenderState.DepthBufferWriteEnable = false;
            device.RenderState.AlphaTestEnable = true;
            // Pixels with alpha 0 fail the Greater-than-0 test and are discarded.
            device.RenderState.AlphaFunction = CompareFunction.Greater;
            device.RenderState.ReferenceAlpha = 0;
            device.RenderState.DepthBufferEnable = true;
        }

        protected override void popImpl(GraphicsDevice device)
        {
            //restore render states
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
