/*
 * Feeds normal-mapping inputs to an effect. BCNormMapParameters looks up the three effect
 * parameters by shader name. BCNormMap holds the texture, the UV scale and the attenuation. On
 * each feed it fetches the parameter holder stored at its global position in the effect's list,
 * creating it the first time, and then sets the three values. It also exposes its samplers to the
 * "Tex" adaptation strategy and can write them to, or rebuild them from, a descriptor string.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;

namespace SyveVel.Environment.Light.NormalMap
{
    public class BCNormMapParameters
    {
        //Normal map.
        public EffectParameter normalMapParameter;
        //Normal map scale for the normal map UVs.
        public EffectParameter norMapScaleParameter;
        //Attenuation for the normal intensity.
        public EffectParameter inverseAttenParameter;

        /// <summary>
        /// Runs once per effect and feeder slot, since feed caches the result in the effect's
        /// parameter list.
        /// </summary>
        public BCNormMapParameters(BCEffect effect)
        {
            normalMapParameter = effect.getEffect().Parameters["normalMap"];
            norMapScaleParameter = effect.getEffect().Parameters["norMapScale"];
            inverseAttenParameter = effect.getEffect().Parameters["inverseAtten"];
        }
    }

    public class BCNormMap : BCEffectFeeder
    {
        //Normal map.
        public Texture2D normalMap;
        //Scale for the normal map itself.
        public Vector2 normalMapScale;
        //Normal intensity attenuation.
        public float inverseNormalAtten = 1.0f;

        /// <summary>
        /// The sampler passed to the constructor; processAdaptParametersDescriptor replaces only
        /// the dictionary, not this field.
        /// </summary>
        private BCSampler sampler;

        /// <summary>
        /// Samplers keyed by the shader variable they bind to. getAdaptParameters hands out this
        /// dictionary itself, not a copy.
        /// </summary>
        private Dictionary<string, BCSampler> samplers = new Dictionary<string, BCSampler>();

        /// <summary>
        /// Leaves normalMap null, the scale at zero, the attenuation at 1 and the sampler
        /// dictionary empty.
        /// </summary>
        public BCNormMap(){
        }

        public BCNormMap(Texture2D normalMap, Vector2 normalMapScale, BCSampler sampler)
        {
            this.normalMap = normalMap;
            this.sampler = sampler;
            samplers.Add("normalMap", sampler);
            this.normalMapScale = normalMapScale;
        }

        public override void feed(BCEffect effect, BCParameterHolder feeder)
        {
            // The slot at getGlobalPosition belongs to this feeder within the effect, so the
            // parameter lookups happen only on the first feed per effect.
            BCNormMapParameters p = (BCNormMapParameters)effect.getParametersList()[getGlobalPosition()];
            if (p == null)
            {
                p = new BCNormMapParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = p;
            }

            p.normalMapParameter.SetValue(normalMap);
            p.norMapScaleParameter.SetValue(normalMapScale);
            p.inverseAttenParameter.SetValue(inverseNormalAtten);
        }

        /// <summary>
        /// Only the "Tex" strategy gets data; any other strategy id gets null.
        /// </summary>
        public override object getAdaptParameters(string strategyId)
        {
            if (strategyId.Equals("Tex"))
            {
                return samplers;
            }
            return null;
        }

        public override string generateAdaptParametersDescriptor()
        {
            return SyveVel.Environment.Texture.BCSamplerUtils.generateDescriptionFromSamplers(samplers);
        }

        public override void processAdaptParametersDescriptor(string descriptor)
        {
            // Replaces the whole dictionary with the samplers parsed from the descriptor.
            samplers = SyveVel.Environment.Texture.BCSamplerUtils.generateSamplersFromDescription(descriptor);
        }
    }
}
