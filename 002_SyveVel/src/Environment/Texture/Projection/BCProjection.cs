/*
 * Binds a projected texture to a shader by pushing a light projection matrix, a projection map
 * texture and a blend factor into the effect parameters "lightProjection", "projectionMap" and
 * "projectionFactor". The three parameter handles are looked up on the first feed for an effect
 * and cached in its parameter list at this feeder's global position. The sampler for the map is
 * kept in a dictionary under the key "projectionMap". That dictionary is handed out for the "Tex"
 * strategy and can be written to, and rebuilt from, a string descriptor.
 */
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace SyveVel.Environment.Texture.Projection
{

    public class BCProjectionParameters
    {
        public EffectParameter lightProjectionParameter;
        public EffectParameter projectionMapParameter;
        public EffectParameter projectionFactorParameter;

        public BCProjectionParameters(BCEffect effect)
        {
            this.lightProjectionParameter = effect.getEffect().Parameters["lightProjection"];
            this.projectionMapParameter = effect.getEffect().Parameters["projectionMap"];
            this.projectionFactorParameter = effect.getEffect().Parameters["projectionFactor"];
        }
    }

    public class BCProjection : BCEffectFeeder
    {
        public Texture2D projectionMap;
        public float projectionFactor;
        public Matrix lightProjection;
        private BCSampler sampler;
        private Dictionary<string, BCSampler> samplers = new Dictionary<string, BCSampler>();

        /// <summary>
        /// With this constructor the sampler dictionary stays empty and every public field keeps
        /// its default until set.
        /// </summary>
        public BCProjection()
        {
        }

        public BCProjection(Texture2D projectionMap, BCSampler sampler, float projectionFactor, Matrix lightProjection)
        {
            this.projectionMap = projectionMap;
            this.sampler = sampler;
            this.samplers.Add("projectionMap", sampler);
            this.projectionFactor = projectionFactor;
            this.lightProjection = lightProjection;
        }


        /// <summary>
        /// Only the "Tex" strategy gets data: the sampler dictionary object itself, so changes a
        /// caller makes to it show up here. Any other id yields null, and a null id throws on
        /// Equals.
        /// </summary>
        public override Object getAdaptParameters(string strategyId)
        {
            if (strategyId.Equals("Tex"))
            {
                return this.samplers;
            }
            return null;
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            BCProjectionParameters projectionMapParameters = (BCProjectionParameters)effect.getParametersList()[this.getGlobalPosition()];
            if (projectionMapParameters == null)
            {
                projectionMapParameters = new BCProjectionParameters(effect);
                effect.getParametersList()[this.getGlobalPosition()] = projectionMapParameters;
            }
            
            projectionMapParameters.lightProjectionParameter.SetValue(this.lightProjection);
            projectionMapParameters.projectionMapParameter.SetValue(this.projectionMap);
            projectionMapParameters.projectionFactorParameter.SetValue(this.projectionFactor);    
        }

        public override string generateAdaptParametersDescriptor()
        {
            return BCSamplerUtils.generateDescriptionFromSamplers(this.samplers);
        }

        public override void processAdaptParametersDescriptor(string descriptor)
        {
            // Replaces the whole dictionary. The sampler passed to the constructor stays in the
            // sampler field but is no longer what getAdaptParameters returns.
            this.samplers = BCSamplerUtils.generateSamplersFromDescription(descriptor);
        }


    }

}
