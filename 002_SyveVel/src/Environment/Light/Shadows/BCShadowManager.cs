/*
 * Owns a square render target and depth buffer for shadow rendering. It feeds the resulting
 * texture to effects, together with epsilon, map size and lbrAmmount. beginShadow saves the
 * device's current target and depth buffer and swaps in the shadow pair. endShadow restores them,
 * resets the viewport captured at construction and takes the texture, so the two calls must come
 * in matching pairs with the shadow draws between them. The sampler map and shadowed light count
 * travel as adapt parameters and as a "samplers:count" descriptor.
 */
using SyveVel.Common;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Environment.Texture;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace SyveVel.Environment.Light.Shadows
{
    public class BCShadowManager : BCEffectFeeder
    {
        /// <summary>
        /// Returned for the "BufferSize" strategy and serialized after the colon in the descriptor.
        /// </summary>
        private int shadowedLightCount;
        /// <summary>
        /// Viewport in force at construction. It is restored after each shadow pass because
        /// switching render targets can change the device viewport.
        /// </summary>
        private Viewport drawViewport;
        public float epsilon = BCMathUtil.EPSILON;
        public Texture2D shadowMap;
        public int mapSize;
        private RenderTarget2D shadowTarget;
        private DepthStencilBuffer mainDepthBuffer;
        private DepthStencilBuffer shadowDepthBuffer;
        public float lbrAmmount;
        private BCSampler sampler;
        /// <summary>
        /// Saved by beginShadow or initShadowMap and put back by the matching restore step.
        /// </summary>
        private RenderTarget2D originalRenderTarget;
        protected Dictionary<string, BCSampler> samplers = new Dictionary<string, BCSampler>();

        public BCShadowManager()
        {
        }

        public BCShadowManager(GraphicsDevice device, BCSampler sampler, int mapSize, SurfaceFormat sFormat, DepthFormat dFormat, int shadowedLightCount)
        {
            // Captures the viewport now, so the device should already hold the viewport the scene
            // is drawn with.
            this.drawViewport = device.Viewport;
            this.sampler = sampler;
            this.samplers.Add("shadowMap", sampler);
            this.mapSize = mapSize;
            // Created with one level, mapSize by mapSize, in the requested surface format. The
            // depth buffer below uses the same size so the two can be bound together.
            this.shadowTarget = new RenderTarget2D(device, mapSize, mapSize, 1, sFormat);
            this.shadowDepthBuffer = new DepthStencilBuffer(device, mapSize, mapSize, dFormat);
            this.shadowedLightCount = shadowedLightCount;
        }

        public void initShadowMap(GraphicsDevice device)
        {
            // Performs the same swap as beginShadow followed at once by the restore of endShadow,
            // with nothing drawn in between, leaving shadowMap set from the target.
            this.originalRenderTarget = (RenderTarget2D) device.GetRenderTarget(0);
            device.SetRenderTarget(0, this.shadowTarget);
            this.mainDepthBuffer = device.DepthStencilBuffer;
            device.DepthStencilBuffer = this.shadowDepthBuffer;
            device.SetRenderTarget(0, this.originalRenderTarget);
            device.DepthStencilBuffer = this.mainDepthBuffer;
            device.Viewport = this.drawViewport;
            this.shadowMap = this.shadowTarget.GetTexture();
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // Same per-effect caching as other feeders: the handles are resolved on the first feed
            // and reused afterwards.
            BCShadowManagerParameters param = (BCShadowManagerParameters) effect.getParametersList()[base.getGlobalPosition()];
            if (param == null)
            {
                param = new BCShadowManagerParameters(effect);
                effect.getParametersList()[base.getGlobalPosition()] = param;
            }
            param.shadowMapParameter.SetValue(this.shadowMap);
            param.EPSILONParameter.SetValue(this.epsilon);
            param.mapSizeParameter.SetValue(this.mapSize);
            param.lbrAmmountParameter.SetValue(this.lbrAmmount);
        }

        public void beginShadow(GraphicsDevice device)
        {
            this.originalRenderTarget = (RenderTarget2D) device.GetRenderTarget(0);
            device.SetRenderTarget(0, this.shadowTarget);
            this.mainDepthBuffer = device.DepthStencilBuffer;
            device.DepthStencilBuffer = this.shadowDepthBuffer;
        }

        public void endShadow(GraphicsDevice device)
        {
            device.SetRenderTarget(0, this.originalRenderTarget);
            device.DepthStencilBuffer = this.mainDepthBuffer;
            device.Viewport = this.drawViewport;
            // Taken after the target is unbound, so the texture holds what was drawn since
            // beginShadow.
            this.shadowMap = this.shadowTarget.GetTexture();
        }

        public override object getAdaptParameters(string strategyId)
        {
            if (strategyId.Equals("Tex"))
            {
                return this.samplers;
            }
            if (strategyId.Equals("BufferSize"))
            {
                return this.shadowedLightCount;
            }
            return null;
        }

        public override string generateAdaptParametersDescriptor()
        {
            // Format: the sampler description, a colon, then the light count in decimal.
            return (BCSamplerUtils.generateDescriptionFromSamplers(this.samplers) + ":" + this.shadowedLightCount);
        }

        public override void processAdaptParametersDescriptor(string descriptor)
        {
            // Element 0 is the sampler description and element 1 the light count, the inverse of
            // generateAdaptParametersDescriptor. int.Parse throws if the count part is not a
            // number.
            string[] strArray3 = descriptor.Split(new char[] { ':' });
            this.samplers = BCSamplerUtils.generateSamplersFromDescription(strArray3[0]);
            this.shadowedLightCount = int.Parse(strArray3[1]);
        }
    }
}
