using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Common.Vertex;

namespace SyveVel.Environment.Texture.Feeder
{
    /// <summary>
    /// This class represents the strategy of loading the environment parameters. It loads all
    /// the descriptions of feed that need a environment texture.
    /// </summary>
    public class BCEnvMapFeederParameters
    {
        /// <summary>
        /// The parameter that defines the environment texture.
        /// </summary>
        public EffectParameter environmentParameter;
        /// <summary>
        /// The parameter that defines the mirror factor of the texture.
        /// </summary>
        public EffectParameter mirrorFactorParameter;
        /// <summary>
        /// The parameter of the chaos factor.
        /// </summary>
        public EffectParameter chaosFactorParameter;

        /// <summary>
        /// Creates a loader of parameters for environment feeders.
        /// </summary>
        /// <param name="effect">The effect to load from.</param>
        public BCEnvMapFeederParameters(BCEffect effect)
        {
            // Parameters missing from the shader come back as null and fail later in feed, not
            // here.
            environmentParameter = effect.getEffect().Parameters["environment"];
            mirrorFactorParameter = effect.getEffect().Parameters["mirrorFactor"];
            chaosFactorParameter = effect.getEffect().Parameters["chaosFactor"];
        }
    }

    /// <summary>
    /// This class represents a environment mapping, that is a texture that will serve as environment 
    /// displaying it on the model.
    /// </summary>
    public class BCEnvMapFeeder : BCEffectFeeder
    {
        /// <summary>
        /// The environment texture.
        /// </summary>
        public TextureCube environment;
        /// <summary>
        /// Defines the factor of the mirred situation.<br/>
        /// If its 0 the texture will behave as a perfect mirror. If its 1 it won't mirror at all.
        /// </summary>
        public float mirrorFactor = 1;

        /// <summary>
        /// Defines the factor of chaos when displaying the environment.
        /// </summary>
        public float chaosFactor;
        /// <summary>
        /// The sampler that tells how to deal with the environment map.
        /// </summary>
        BCSampler sampler;

        /// <summary>
        /// Defines the dictionary of samplers in use.
        /// </summary>
        private Dictionary<string, BCSampler> samplers = new Dictionary<string, BCSampler>();

        /// <summary>
        /// Creates a new empty environment map feeder.
        /// </summary>
        public BCEnvMapFeeder() {}

        /// <summary>
        /// Creates a new environment map feeder.
        /// </summary>
        /// <param name="environment">The environment to display.</param>
        /// <param name="sampler">The sampler to filter it.</param>
        public BCEnvMapFeeder(TextureCube environment, BCSampler sampler) 
		{
			// The parameterless constructor leaves the sampler dictionary empty and environment
			// null.
			this.environment = environment;
			this.sampler = sampler;
            // The sampler is stored under the key "environment", the same name as the shader
            // texture parameter.
            samplers.Add("environment", sampler);
		}

        /// <summary>
        /// See BCEffectFeeder.feed().
        /// </summary>
        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // The cache slot is indexed by this feeder's global position; an empty slot is filled
            // once per effect and reused after that.
            BCEnvMapFeederParameters parameters = (BCEnvMapFeederParameters)effect.getParametersList()[getGlobalPosition()];
            if (parameters == null)
            {
                parameters = new BCEnvMapFeederParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parameters;
            }

            // This runs on every feed, so field changes take effect on the next draw.
            parameters.environmentParameter.SetValue(environment);
            parameters.mirrorFactorParameter.SetValue(mirrorFactor);
            parameters.chaosFactorParameter.SetValue(chaosFactor);
        }

        /// <summary>
        /// See BCEffectFeeder.getAdaptParameters().
        /// </summary>
        public override object getAdaptParameters(string strategyId)
        {
            // Samplers are exposed only for the "Tex" strategy id; any other id gives null.
            if (strategyId.Equals("Tex"))
            {
                return samplers;
            }
            return null;
        }

        /// <summary>
        /// See BCEffectFeeder.generateAdaptParametersDescriptor.
        /// </summary>
        public override string generateAdaptParametersDescriptor()
        {
            return SyveVel.Environment.Texture.BCSamplerUtils.generateDescriptionFromSamplers(samplers);
        }

        /// <summary>
        /// See BCEffectFeeder.processAdaptParametersDescriptor.
        /// </summary>
        public override void processAdaptParametersDescriptor(string descriptor)
        {
            // Replaces the whole dictionary; the sampler field set in the constructor is not
            // updated.
            samplers = SyveVel.Environment.Texture.BCSamplerUtils.generateSamplersFromDescription(descriptor);
        }
    }
}
