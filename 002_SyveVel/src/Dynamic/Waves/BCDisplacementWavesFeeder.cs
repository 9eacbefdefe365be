/*
 * Feeds two scrolling displacement-wave textures and their scales into a shader effect.
 * BCDisplacementWavesFeederParameters looks up the effect parameters by name once. feed keeps that
 * handle set in the effect's parameter list at the slot given by getGlobalPosition, creating it on
 * the first feed and reusing it afterwards. update advances the two scroll offsets, which the next
 * feed sends to the shader. The sampler dictionary is handed out for the "Tex" strategy and can be
 * written to a descriptor string and rebuilt from one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;

namespace SyveVel.Dynamic.Waves
{
    /// <summary>
    /// Holds the effect parameter handles for one effect, so feed does not search for them by name
    /// on every call; each handle is read from the effect's parameters by its shader name.
    /// </summary>
    public class BCDisplacementWavesFeederParameters
    {
        public EffectParameter wave0DParameter;
        public EffectParameter wave1DParameter;
        public EffectParameter heightScalesDParameter;
        public EffectParameter texScaleDParameter;
        public EffectParameter mapSizeDParameter;
        public EffectParameter scroll0DParameter;
        public EffectParameter scroll1DParameter;
        public EffectParameter normalDecimatorParameter;

        public BCDisplacementWavesFeederParameters(BCEffect effect)
        {
            wave0DParameter = effect.getEffect().Parameters["wave0D"];
            wave1DParameter = effect.getEffect().Parameters["wave1D"];
            heightScalesDParameter = effect.getEffect().Parameters["heightScalesD"];
            texScaleDParameter = effect.getEffect().Parameters["texScaleD"];
            mapSizeDParameter = effect.getEffect().Parameters["mapSizeD"];
            scroll0DParameter = effect.getEffect().Parameters["scroll0D"];
            scroll1DParameter = effect.getEffect().Parameters["scroll1D"];
            normalDecimatorParameter = effect.getEffect().Parameters["normalDecimator"];
        }
    }

    // contains the cache of parameters best accessed in the feeder for postoptimization speed
    public class BCDisplacementWavesFeeder : BCEffectFeeder
    {
        private Texture2D wave0D;
        private Texture2D wave1D;
        public Vector2 heightScalesD;
        public float texScaleD = 1.0f;
        public float mapSizeD = 128;

        public Vector2 scrollVel0;
        private Vector2 scroll0D = new Vector2(0.0f, 0.0f);
        public Vector2 scrollVel1;
        private Vector2 scroll1D = new Vector2(0.0f, 0.0f);
        public float normalDecimator = 0.5f; // 0.0 - 1.0

        /// <summary>
        /// The full constructor keys this by the shader texture names "wave0D" and "wave1D". After
        /// the default constructor it stays empty until a descriptor is processed.
        /// </summary>
        private Dictionary<String, BCSampler> samplers = new Dictionary<string, BCSampler>();

        /// <summary>
        /// Leaves both textures null, the scales at their field defaults and no samplers.
        /// </summary>
        public BCDisplacementWavesFeeder()
        {
        }

        public BCDisplacementWavesFeeder(Texture2D wave0D, Texture2D wave1D, 
            BCSampler samplerWave0, BCSampler samplerWave1, 
            Vector2 heightScalesD, float texScaleD, float mapSizeD,
            Vector2 scrollVel0, Vector2 scrollVel1)
        {
            this.wave0D = wave0D;
            this.wave1D = wave1D;
            samplers.Add("wave0D", samplerWave0);
            samplers.Add("wave1D", samplerWave1);
            this.heightScalesD = heightScalesD;
            this.texScaleD = texScaleD;
            this.mapSizeD = mapSizeD;

            this.scrollVel0 = scrollVel0;
            this.scrollVel1 = scrollVel1;
        }

        /// <summary>
        /// Adds each velocity times the given time to its offset, so the offsets accumulate across
        /// calls; for example, scrollVel0 (0.2, 0) and time 0.5 move scroll0D by (0.1, 0).
        /// </summary>
        public void update(float time)
        {
            scroll0D += scrollVel0 * time;
            scroll1D += scrollVel1 * time;
        }

        /***
         * Given the renderer where the feeding is happening
         * using the renderer instance its possible to analyze the mesh data, this way the feeding
         * adapts according to it contents
         * 
         * using a class known as feed data, every requirements is encapsulated 
         */
        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // The list slot at getGlobalPosition holds this feeder's cached handles for this
            // effect. An empty slot is null, so the first feed for an effect builds and stores
            // them.
            BCDisplacementWavesFeederParameters parametersObject = (BCDisplacementWavesFeederParameters)effect.getParametersList()[getGlobalPosition()];
            if (parametersObject == null) {
                parametersObject = new BCDisplacementWavesFeederParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parametersObject;
            }

            parametersObject.wave0DParameter.SetValue(wave0D);
            parametersObject.wave1DParameter.SetValue(wave1D);
            parametersObject.heightScalesDParameter.SetValue(heightScalesD);
            parametersObject.texScaleDParameter.SetValue(texScaleD);
            parametersObject.mapSizeDParameter.SetValue(mapSizeD);
            parametersObject.scroll0DParameter.SetValue(scroll0D);
            parametersObject.scroll1DParameter.SetValue(scroll1D);
            parametersObject.normalDecimatorParameter.SetValue(normalDecimator);
        }

        /// <summary>
        /// Only the "Tex" strategy gets the sampler dictionary, and it gets the dictionary itself
        /// rather than a copy; any other id gets null.
        /// </summary>
        public override object getAdaptParameters(String strategyId)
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
            // Replaces the whole dictionary, dropping any samplers set by the constructor.
            samplers = SyveVel.Environment.Texture.BCSamplerUtils.generateSamplersFromDescription(descriptor);
        }
    }
}
