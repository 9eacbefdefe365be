/*
 * Switches a graphics device to standard alpha blending for transparent drawing and restores it
 * afterwards. pushImpl saves the current blend enable and blend factors into fields before
 * overwriting them, and can also turn off depth writes. popImpl writes the saved values back.
 * Because the saved state lives in the instance, each push must be matched by a pop before the
 * same instance is pushed again.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Util.RenderStates
{
    public class BCTransparencyRenderStrategy : BCRenderStateSetStrategy{

        //el nombre de la clase es el mismo que utiliza el Master Effect para saber si hay que realizar la transparencia al renderizar algún objeto
        public const string NAME = "RSTransparency";

        bool writeDepthBuffer;

        bool alphaBlendEnable;
        Blend sourceBlend;
        Blend destinationBlend;
        bool depthBufferWriteEnable;


        public override string getName() {
            return NAME;
        }


        public BCTransparencyRenderStrategy(bool writeDepthBuffer) {
            this.writeDepthBuffer = writeDepthBuffer;
        }


        protected override void pushImpl(GraphicsDevice device) {
            alphaBlendEnable = device.RenderState.AlphaBlendEnable;
            sourceBlend = device.RenderState.SourceBlend;
            destinationBlend = device.RenderState.DestinationBlend;
            
            device.RenderState.AlphaBlendEnable = true;
            // Result = source × source alpha + destination × (1 − source alpha). A source alpha of
            // 0.25 keeps 75% of what was already drawn.
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            // Depth-write state is saved and restored only when writeDepthBuffer is false, the
            // only case in which it is changed.
            if (!writeDepthBuffer) {
                depthBufferWriteEnable = device.RenderState.DepthBufferWriteEnable;
                device.RenderState.DepthBufferWriteEnable = false;
            }   
        }


        protected override void popImpl(GraphicsDevice device) {
            device.RenderState.AlphaBlendEnable = alphaBlendEnable;
            device.RenderState.SourceBlend = sourceBlend;
            device.RenderState.DestinationBlend = destinationBlend;
            
            if (!writeDepthBuffer) {
                device.RenderState.DepthBufferWriteEnable = depthBufferWriteEnable;
            }
        }

    }
}
