/*
 * Feeds an effect four normal map textures, a scale for each texture, and an inverse attenuation
 * value. Parameter handles are looked up once per effect and stored in that effect's parameter
 * list at this feeder's global position, so later feeds only set values. The samplers for the four
 * textures are kept by name and handed out for the "Tex" strategy. They can also be written to a
 * descriptor string and rebuilt from one.
 */
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Environment.Texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace SyveVel.Environment.Light.NormalMap
{
    public class BCNormMapBlend : BCEffectFeeder
    {
        public float inverseNormalAttenuation = 1f;
        public Texture2D normalMapB;
        public Texture2D normalMapBlend;
        public Vector2 normalMapBlendScale = Vector2.One;
        public Vector2 normalMapBScale = Vector2.One;
        public Texture2D normalMapG;
        public Vector2 normalMapGScale = Vector2.One;
        public Texture2D normalMapR;
        public Vector2 normalMapRScale = Vector2.One;
        /// <summary>
        /// Keys match the texture parameter names. The parameterless constructor leaves this map
        /// empty.
        /// </summary>
        private Dictionary<string, BCSampler> samplers = new Dictionary<string, BCSampler>();

        public BCNormMapBlend()
        {
        }

        public BCNormMapBlend(Texture2D normalMapR, BCSampler samplerR, Vector2 normalMapRScale, Texture2D normalMapG, BCSampler samplerG, Vector2 normalMapGScale, Texture2D normalMapB, BCSampler samplerB, Vector2 normalMapBScale, Texture2D normalMapBlend, BCSampler samplerBlend, Vector2 normalMapBlendScale)
        {
            this.normalMapR = normalMapR;
            this.normalMapG = normalMapG;
            this.normalMapB = normalMapB;
            this.normalMapBlend = normalMapBlend;
            this.samplers.Add("normalMapR", samplerR);
            this.samplers.Add("normalMapG", samplerG);
            this.samplers.Add("normalMapB", samplerB);
            this.samplers.Add("normalMapBlend", samplerBlend);
            this.normalMapRScale = normalMapRScale;
            this.normalMapGScale = normalMapGScale;
            this.normalMapBScale = normalMapBScale;
            this.normalMapBlendScale = normalMapBlendScale;
        }

        public override void feed(BCEffect effect, BCParameterHolder feeder)
        {
            // The slot at getGlobalPosition belongs to this feeder. It must hold null or a
            // BCNormMapBlendParameters, or the cast throws.
            BCNormMapBlendParameters param = (BCNormMapBlendParameters) effect.getParametersList()[base.getGlobalPosition()];
            // On the first feed for this effect, the parameter handles are resolved and cached in
            // the slot for later calls.
            if (param == null)
            {
                param = new BCNormMapBlendParameters(effect);
                effect.getParametersList()[base.getGlobalPosition()] = param;
            }
            // Values are sent on every call, so field changes made between feeds reach the effect.
            param.normalMapRParameter.SetValue(this.normalMapR);
            param.normalMapGParameter.SetValue(this.normalMapG);
            param.normalMapBParameter.SetValue(this.normalMapB);
            param.normalMapBlendParameter.SetValue(this.normalMapBlend);
            param.normalMapRScaleParameter.SetValue(this.normalMapRScale);
            param.normalMapGScaleParameter.SetValue(this.normalMapGScale);
            param.normalMapBScaleParameter.SetValue(this.normalMapBScale);
            param.normalMapBlendScaleParameter.SetValue(this.normalMapBlendScale);
            param.inverseAttenParameter.SetValue(this.inverseNormalAttenuation);
        }

        public override object getAdaptParameters(string strategyId)
        {
            // Only "Tex" is answered; any other strategy id gets null.
            if (strategyId.Equals("Tex"))
            {
                return this.samplers;
            }
            return null;
        }

        public override string generateAdaptParametersDescriptor()
        {
            return BCSamplerUtils.generateDescriptionFromSamplers(this.samplers);
        }

        public override void processAdaptParametersDescriptor(string descriptor)
        {
            // Replaces the whole sampler map rather than merging into it.
            this.samplers = BCSamplerUtils.generateSamplersFromDescription(descriptor);
        }
    }
}
