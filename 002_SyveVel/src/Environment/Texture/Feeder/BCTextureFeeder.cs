/*
 * Binds textures and their scales to named sampler parameters of an effect; a timed subclass also
 * sets gTime and gModuler. Each registered sampler name yields three parallel entries: the shader
 * parameter name, that name with "Scale" appended, and a "tex." key used to fetch a texture
 * strategy from the caller. On the first feed for an effect, the parameter handles are looked up
 * and cached in the effect's parameter list at the feeder's global position. Later feeds reuse
 * that cache. Samplers can also be registered from a descriptor string.
 */
using System;
using System.Collections.Generic;
using SyveVel.Effects;
using SyveVel.Environment.Texture;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Texture.Feeder
{
    public class BCTextureFeederParameters
    {
        /// <summary>
        /// Filled in the same order as the feeder's sampKeys and sampScaleKeys, so index i here
        /// matches sampTexCorresp[i] in feed.
        /// </summary>
        public List<EffectParameter> sampKeysParameters = new List<EffectParameter>();
        public List<EffectParameter> sampScaleKeysParameters = new List<EffectParameter>();

        public BCTextureFeederParameters(BCEffect effect,
            List<string> sampKeys, List<string> sampScaleKeys)
        {            
            for (int i = 0; i < sampKeys.Count; i++)
            {
                this.sampKeysParameters.Add
                    (effect.getEffect().Parameters[sampKeys[i]]);
            }
            for (int i = 0; i < sampScaleKeys.Count; i++)
            {
                this.sampScaleKeysParameters.Add
                    (effect.getEffect().Parameters[sampScaleKeys[i]]);
            }
        }
    }
    
    public class BCTimedTextureFeederParameters : BCTextureFeederParameters
    {
        public EffectParameter gTimeParameter;
        public EffectParameter gModulerParameter;

        public BCTimedTextureFeederParameters(BCEffect effect,
            List<string> sampKeys, List<string> sampScaleKeys)
            : base(effect, sampKeys, sampScaleKeys)
        {
            gTimeParameter = effect.getEffect().Parameters["gTime"];
            gModulerParameter = effect.getEffect().Parameters["gModuler"];
        }
    }

    public class BCTextureFeeder : BCEffectFeeder
    {
        public const string NAME = "Shader.Texture.Texture";
        private Dictionary<string, BCSampler> samplers = new Dictionary<string, BCSampler>();
        /// <summary>
        /// Kept in step with sampKeys and sampScaleKeys; a sampler named "diffuse" gives "diffuse",
        /// "diffuseScale" and "tex.diffuse".
        /// </summary>
        private List<string> sampTexCorresp = new List<string>();

        protected List<string> sampKeys = new List<string>();
        protected List<string> sampScaleKeys = new List<string>();
        
        public BCTextureFeeder() 
        {}

        public void addSampler(String name)
        {
            // The lists skip a name they already hold, but Dictionary.Add below throws
            // ArgumentException for an existing key, so registering the same name twice fails.
            if (!sampKeys.Contains(name))
            {
                this.sampKeys.Add(name);
                this.sampScaleKeys.Add(name + "Scale");
                this.sampTexCorresp.Add("tex." + name);                
            }
            
            samplers.Add(name, BCSampler.DEFAULT);
        }

        public void addSampler(string name, BCSampler sampler)
        {
            if (!sampKeys.Contains(name))
            {
                this.sampKeys.Add(name);
                this.sampScaleKeys.Add(name + "Scale");
                this.sampTexCorresp.Add("tex." + name);
            }
            samplers.Add(name, sampler);
        }

        /// <summary>
        /// BCTimedTextureFeeder overrides this so the cached object also carries the gTime and
        /// gModuler handles.
        /// </summary>
        protected virtual BCTextureFeederParameters
            createTextureFeederParameters(BCEffect effect)
        {
            return new BCTextureFeederParameters(effect, this.sampKeys, this.sampScaleKeys);
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // A null slot means this effect has not yet been fed by a feeder at this global
            // position.
            BCTextureFeederParameters texFeederParams = (BCTextureFeederParameters)effect.getParametersList()[this.getGlobalPosition()];
            if (texFeederParams == null)
            {
                texFeederParams = createTextureFeederParameters(effect);
                effect.getParametersList()[this.getGlobalPosition()] = texFeederParams;
            }

            for (int i = 0; i < this.sampTexCorresp.Count; i++)
            {
                // Each "tex." key must resolve to a BCTextureStrategy in the caller, because the
                // cast and the two calls below assume it.
                BCTextureStrategy tex = ((BCTextureStrategy)caller.getFeedParameter(this.sampTexCorresp[i]));
                texFeederParams.sampKeysParameters[i].SetValue(tex.getTexture());
                texFeederParams.sampScaleKeysParameters[i].SetValue(tex.getScale());
            }
        }

        public override object getAdaptParameters(string strategyId)
        {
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
            // This local shadows the samplers field. Each parsed entry is registered through
            // addSampler, so a name already in the field makes Dictionary.Add throw.
            Dictionary<string, BCSampler> samplers = BCSamplerUtils.generateSamplersFromDescription(descriptor);
            BCSampler sampler;
            foreach (String key in samplers.Keys)
            {
                if (!samplers.TryGetValue(key, out sampler))
                {
                    sampler = BCSampler.DEFAULT;
                }
                addSampler(key, sampler);
            }
        }
    }

    public class BCTimedTextureFeeder : BCTextureFeeder
    {
        public float gTime;
        /// <summary>
        /// Both are public fields copied to the shader on every feed; gTime starts at 0 and
        /// gModuler at 1.
        /// </summary>
        public float gModuler = 1f;

        public BCTimedTextureFeeder() 
        {}

        protected override BCTextureFeederParameters
            createTextureFeederParameters(BCEffect effect)
        {
            return new BCTimedTextureFeederParameters(effect, this.sampKeys, this.sampScaleKeys);
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // base.feed already stores the object built by the overridden
            // createTextureFeederParameters in the slot, so the read below gets that same timed
            // object.
            base.feed(effect, caller);

            BCTimedTextureFeederParameters texFeederParams = 
                (BCTimedTextureFeederParameters)effect.getParametersList()[this.getGlobalPosition()];
            if (texFeederParams == null)
            {
                texFeederParams = 
                    (BCTimedTextureFeederParameters)createTextureFeederParameters(effect);
                effect.getParametersList()[this.getGlobalPosition()] = texFeederParams;
            }

            texFeederParams.gTimeParameter.SetValue(gTime);
            texFeederParams.gModulerParameter.SetValue(gModuler);
        }
    }
}
