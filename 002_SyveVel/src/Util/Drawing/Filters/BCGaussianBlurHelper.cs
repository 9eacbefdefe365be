using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Texture.Feeder;

namespace SyveVel.Util.Drawing.Filters 
{
    /// <summary>
    /// Runs a separable blur as two passes, horizontal then vertical, each rendering into one of
    /// two square work targets in turn.
    /// </summary>
    public class BCGaussianBlurHelper : BCEffectFeeder
    {
        private Vector4[] sampleOffsetsHoriz;
        private Vector4[] sampleOffsetsVert;
        private float[] sampleWeightsHoriz;
        private float[] sampleWeightsVert;
        private BCSampler sampler;

        private ContentManager content;
        private GraphicsDevice device;
        private Effect effect;
        protected SpriteBatch spriteBatch;
        private RenderTarget2D workRT;
        private RenderTarget2D workRT2;
        private DepthStencilBuffer mainDepthBuffer;
        private DepthStencilBuffer workDB;
        private RenderTarget2D originalRenderTarget;

        private int sampleCount = 5;

        private Dictionary<string, BCSampler> samplers = new Dictionary<string, BCSampler>();

        public BCGaussianBlurHelper() 
        { 

        }

        public BCGaussianBlurHelper(ContentManager content,
            GraphicsDevice device, int resultSize, SurfaceFormat resultFormat, DepthFormat validDepthFormat,
            int sampleCountHalf, BCSampler sampler, string filterFunction)
        {
            // An odd tap count keeps one centre sample plus a symmetric pair per step;
            // sampleCountHalf 2 gives 5 taps.
            sampleCount = (sampleCountHalf * 2) + 1;
            this.sampler = sampler;
            this.samplers.Add("tex", sampler);
            this.content = content;
            this.device = device;
            this.spriteBatch = new SpriteBatch(device);
            this.sampleOffsetsHoriz = new Vector4[sampleCount];
            this.sampleOffsetsVert = new Vector4[sampleCount];
            this.sampleWeightsHoriz = new float[sampleCount];
            this.sampleWeightsVert = new float[sampleCount];

            // The texel step is taken against resultSize minus the tap count, not resultSize
            // itself; with resultSize 256 and 5 taps the step is 1/251.
            int sampleMapSizeHoriz = resultSize - sampleCount;
            int sampleMapSizeVert = resultSize - sampleCount;

            // The horizontal pass varies only the x offset and the vertical pass only the y
            // offset.
            SetBlurEffectParameters(1.0f / (float)(sampleMapSizeHoriz), 0,
                ref this.sampleOffsetsHoriz, ref this.sampleWeightsHoriz);
            SetBlurEffectParameters(0, 1.0f / (float)(sampleMapSizeVert), 
                ref this.sampleOffsetsVert, ref this.sampleWeightsVert);

            // The work target is resultSize by resultSize, so each pass draws the input at its own
            // size into this square target.
            this.workRT = new RenderTarget2D(device, resultSize, resultSize, 1, resultFormat);
            this.workRT2 = new RenderTarget2D(device, resultSize, resultSize, 1, resultFormat);
            this.workDB = new DepthStencilBuffer(device, resultSize, resultSize, validDepthFormat);
            // The device's depth buffer is captured once here and restored after every pass, so a
            // depth buffer set on the device later is replaced by this one.
            mainDepthBuffer = device.DepthStencilBuffer;

            this.effect = new BCDynamicEffect(device, new BCFunction[] { getFunction(filterFunction) }
                ).getEffect();
        }

        // Calculate sample info
        private void SetBlurEffectParameters(float dx, float dy, 
            ref Vector4[] offsets, ref float[] weights)
        {
            // Weights are normalised at the end, so the centre tap and each pair together sum to
            // 1.
            weights[0] = ComputeGaussian(0);
            offsets[0] = new Vector4();
            float totalWeights = weights[0];
            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.

            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);
                weights[i * 2 + 1] = weight;
                weights[i * 2 + 2] = weight;
                totalWeights += weight * 2;
                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;
                // The z and w components are scaled by the offset too; the shader receives them as
                // part of each Vector4 offset.
                Vector4 delta = new Vector4(dx, dy, 1, 1) * sampleOffset;
                offsets[i * 2 + 1] = delta;
                // Needs a C# version with ref locals; the negative tap is written through this
                // alias.
                ref Vector4 offset = ref offsets[i * 2 + 2];
                // Store texture coordinate offsets for the positive and negative taps.
                offset = -delta;
            }

            // Dividing by the total keeps overall brightness unchanged whatever the tap count.
            for (int i = 0; i < sampleCount; i++)
            {
                weights[i] /= totalWeights;
            }
        }

        // Compute a standard gaussian function.
        // 
        // According to wikipedia, the gaussian function is defined as:
        // 
        // g(x) = (1 / sqrt(2 * pi * sigma²) ) * e^-( x² / (2 * sigma² )
        // 
        // sigma is the standard deviation
        // x is the position in the bell curve
        private float ComputeGaussian(float n)
        {
            // The same value serves as sigma² under the square root and as sigma in the exponent,
            // so the curve's width does not match sigma² = 4.
            float theta = 4.0f;
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta))
                * Math.Exp(-(n * n) / (2 * theta * theta)));
        }

        public Texture2D blurTexture(Texture2D toBlur)
        {        
            // Both passes use the input height as mapSize, since it is set only once before the
            // first pass.
            effect.Parameters["mapSize"].SetValue(toBlur.Height);
            effect.Parameters["tex"].SetValue(toBlur);
            effect.Parameters["SampleOffsets"].SetValue(sampleOffsetsHoriz);
            effect.Parameters["SampleWeights"].SetValue(sampleWeightsHoriz);
            // The second pass reads the first work target while writing to the other, because
            // makeBlurPass alternates between workRT and workRT2.
            toBlur = makeBlurPass(toBlur);
            
            effect.Parameters["tex"].SetValue(toBlur);
            effect.Parameters["SampleOffsets"].SetValue(sampleOffsetsVert);
            effect.Parameters["SampleWeights"].SetValue(sampleWeightsVert);
            
            return makeBlurPass(toBlur);
        }

        private Texture2D makeBlurPass(Texture2D toBlur) 
        {            
            // The current target is saved so each pass hands the device back as it found it, apart
            // from the depth buffer.
            originalRenderTarget = (RenderTarget2D)device.GetRenderTarget(0);
            RenderTarget2D target = workRT;
            workRT = workRT2;
            workRT2 = target;
            device.SetRenderTarget(0, target);
            device.DepthStencilBuffer = workDB;
              
            // SaveState restores the render states changed by the sprite batch when End is called.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
              
            spriteBatch.Draw(toBlur, new Rectangle(0, 0, toBlur.Width,toBlur.Height), Color.White);
              
            spriteBatch.End();
              
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
             
            device.SetRenderTarget(0, originalRenderTarget);
            device.DepthStencilBuffer = mainDepthBuffer;

            // The returned texture belongs to a work target and is overwritten by the next blur.
            return target.GetTexture();
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            //Empty
        }

        public override object getAdaptParameters(string strategyId)
        {
            // Strategy ids are compared case-sensitively; an unknown id yields null.
            if (strategyId.Equals("BufferSize"))
            {
                return sampleCount;
            }
            else if (strategyId.Equals("Tex"))
            {
                return samplers;
            }

            return null;
        }

        public override string generateAdaptParametersDescriptor()
        {
            // Format is "count:samplerDescriptor", read back by processAdaptParametersDescriptor.
            return sampleCount + ":" + sampler.generateDescriptor();
        }

        public override void processAdaptParametersDescriptor(string descriptor)
        {
            string[] values = descriptor.Split(':');
            // This resets only sampleCount; the offset and weight arrays keep the sizes set in the
            // constructor.
            sampleCount = int.Parse(values[0]);
            sampler = new BCSampler(values[1]);
            // Add throws if "tex" is already present, as it is after the parameterised
            // constructor.
            samplers.Add("tex", sampler);
        }
    }
}
