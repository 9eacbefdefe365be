using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;

namespace SyveVel.Environment.Light.NormalMap
{
    /// <summary>
    /// Feeds two scrolling normal maps, their scales, scroll offsets and an inverse attenuation
    /// into an effect; the offsets only advance when update is called.
    /// </summary>
    public class BCNormMapScroll : BCEffectFeeder
    {
        public Texture2D normalMap0; /**< First normal map texture object */
        public Texture2D normalMap1; /**< Second normal map texture object */

        public Vector2 normalMap0Scale = Vector2.One; /**< Scale for the first normal map */
        public Vector2 normalMap1Scale = Vector2.One; /**< Scale for the second normal map */

        public Vector2 scroll0Velocity; /**< How the first normal map scrolls through time [u/s] [v/s] */
        /// <summary>
        /// Accumulated offset in texture units; it grows without bound while update keeps being
        /// called with a nonzero velocity.
        /// </summary>
        private Vector2 scroll0; /**< Current scroll for the first normal map */

        public Vector2 scroll1Velocity; /**< How the second normal map scrolls through time [u/s] [v/s] */
        private Vector2 scroll1; /**< Current scroll for the second normal map */

        public float inverseNormalAttenuation = 1.0f; /**< Inverse normal attenuation */

        /// <summary>
        /// Keyed by the shader sampler names; filled only by the full constructor or by
        /// processAdaptParametersDescriptor.
        /// </summary>
        private Dictionary<String, BCSampler> samplers = new Dictionary<string, BCSampler>();

        /**
         * Constructor without parameter setting
         */
        public BCNormMapScroll()
        {
        }

        /**
         * Constructor that sets all the parameters
         */
        public BCNormMapScroll(Texture2D normalMap0, BCSampler sampler0, Vector2 normalMap0Scale,
            Texture2D normalMap1, BCSampler sampler1, Vector2 normalMap1Scale)
        {
            this.normalMap0 = normalMap0;
            this.normalMap1 = normalMap1;
            // Dictionary.Add throws on a duplicate key, so the keys must stay distinct.
            samplers.Add("wave0", sampler0);
            samplers.Add("wave1", sampler1);
            this.normalMap0Scale = normalMap0Scale;
            this.normalMap1Scale = normalMap1Scale;
        }

        /**
         * Update the wave offsets according to the delta time
         */
        public void update(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Velocity is per second, so 0.1 u/s over a 0.016 s frame advances the offset by
            // 0.0016.
            scroll0 += scroll0Velocity * deltaTime;
            scroll1 += scroll1Velocity * deltaTime;
        }

        /**
         * Set the parameters' values
         */
        public override void feed(BCEffect effect, BCParameterHolder feeder)
        {
            // The slot at this feeder's global position caches the parameter lookups per effect,
            // so the name lookup happens only on the first feed.
            BCNormMapScrollParameters parametersObject = (BCNormMapScrollParameters)effect.getParametersList()[getGlobalPosition()];
            if (parametersObject == null) {
                parametersObject = new BCNormMapScrollParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parametersObject;
            }

            // Each parameter object must be non-null, meaning the effect has to declare every one
            // of these parameters.
            parametersObject.wave0Parameter.SetValue(normalMap0);
            parametersObject.wave1Parameter.SetValue(normalMap1);
            parametersObject.wave0ScaleParameter.SetValue(normalMap0Scale);
            parametersObject.wave1ScaleParameter.SetValue(normalMap1Scale);
            parametersObject.scroll0Parameter.SetValue(scroll0);
            parametersObject.scroll1Parameter.SetValue(scroll1);
            parametersObject.inverseAttenParameter.SetValue(inverseNormalAttenuation);
        }


        /**
         * \return the corresponding BCSampler dictionaries to generate the strategy to load the effect with the appropriate samplers
         */
        public override object getAdaptParameters(String strategyId)
        {
            // Only the "Tex" strategy gets the samplers; any other strategy gets null.
            if (strategyId.Equals("Tex")) {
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
            // Replaces the whole dictionary, so samplers set in the constructor are lost.
            samplers = SyveVel.Environment.Texture.BCSamplerUtils.generateSamplersFromDescription(descriptor);
        }
    }
}
