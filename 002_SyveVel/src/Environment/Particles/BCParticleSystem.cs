/*
 * Runs a particle emitter whose particles live in a fixed-size circular array and are drawn as
 * points with a composed effect. particleStart marks the oldest live particle and particleCount
 * the number live, so the live run may wrap past the array end; update removes expired particles
 * from the front and emits new ones at the back based on elapsed time. initEffect must run before
 * feeding or drawing, because it builds the effect and stores the parts that feed passes
 * parameters to. Draw sets the shared transform, refreshes the fed time and issues one or two
 * point draws per pass, depending on whether the live run wraps.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SyveVel.Common;
using SyveVel.Effects.Composer;

using SyveVel.Environment.Texture;
using SyveVel.Effects;

using SyveVel.Environment.Texture.Feeder;
using SyveVel.Util.GlobalInfo;
using SyveVel.Common.Bounding;
using SyveVel.Util.RenderStates;

namespace SyveVel.Environment.Particles
{
    public class BCParticleSystemParameters
    {
        public EffectParameter timeParameter;
        public BCParticleSystemParameters(BCEffect effect)
        {
            timeParameter = effect.getEffect().Parameters["time"];
        }
    }

    public class BCParticleSystem : BCEffectFeeder, BCNode, BCParameterHolder
    {
        public const string BASE_EFFECT_FUNCTION = "Particles.Base";
        public BCParticleSystem()
        {
        }

        public BCTextureStrategy texture;
        /// <summary>
        /// Current time, fed to the effect's time parameter; update, reset and the add methods keep
        /// it at the latest total time.
        /// </summary>
        public float time;

        //Bounding Volume (Culling Parameter)
        private float lastAdditionTime;
        public BCBoundingVolume bounding;

        //Particle System Parameters
        public int maxPartCount;
        public float timePerEmission;
        private BCEffect effect;
        private String baseEffectName;
        public BCParticleInitializer initStrategy;

        //Auxiliar Parameters
        private BCEffectFeeder[] parts;
        private GraphicsDevice device;
        public BCRenderStateSetStrategy renderStrategy;

        /// <summary>
        /// Circular buffer of length maxPartCount.
        /// </summary>
        private BCParticle[] particles;
        private int particleStart;
        private int particleCount;
        public bool addingParticles = true;
        public Matrix transform = Matrix.Identity;

        public Matrix getTransform()
        {
            return transform;
        }

        public BCParticleSystem(GraphicsDevice device, BCTextureStrategy texture, float time, BCBoundingVolume bounding, int maxPartCount, float timePerEmission, String baseEffectName,
            BCParticleInitializer initStrategy, BCRenderStateSetStrategy renderStrategy)
        {
            this.device = device;
            this.texture = texture;
            this.time = time;

            // Elapsed-time emission is first measured from the construction time.
            this.lastAdditionTime = time;
            this.bounding = bounding;

            this.maxPartCount = maxPartCount;
            this.timePerEmission = timePerEmission;
            this.baseEffectName = baseEffectName;

            this.initStrategy = initStrategy;
            this.renderStrategy = renderStrategy;

            particles = new BCParticle[maxPartCount];
        }

        public void initEffect(GraphicsDevice device, String textureEffect, BCSampler sampler, params BCEffectFeeder[] parts)
        {
            this.parts = parts;
            BCTextureFeeder texFeeder = new BCTextureFeeder();
            texFeeder.addSampler("tex", sampler);

            // Function order: the base effect function first, then one per part, then the texture
            // sampling function last.
            BCFunction[] functions = new BCFunction[parts.Length + 2];
            functions[0] = getFunction(baseEffectName);
            for (int i = 0; i < parts.Length; i++)
            {
                // Each part is asked with a null name, so it must resolve its own function.
                functions[i + 1] = parts[i].getFunction(null);
            }
            functions[functions.Length - 1] = texFeeder.getFunction(textureEffect);

            effect = new BCDynamicEffect(device, functions);
            effect.addFeeder(this);
            effect.addFeeder(texFeeder);
            // Feeds this system's parameters once, right after the effect is built.
            effect.updateFeed(this);
        }

        private int getPosition(int count)
        {
            // Wraps at most once: with 10 slots and particleStart 7, count 5 maps to index 2.
            // Count must not exceed the array length for one subtraction to suffice.
            int position = particleStart + count;
            if (position < particles.Length)
            {
                return position;
            }
            return position - particles.Length;
        }

        private void advance()
        {
            particleStart++;
            if (particleStart == particles.Length)
            {
                particleStart = 0;
            }
        }

        public void reset(float time)
        {
            this.time = time;
            this.lastAdditionTime = time;
            for (int i=0;i<particles.Length;i++)
            {
                // A lifetime of zero marks every slot's old particle as expired.
                particles[i].particleData.Z = 0;
            }
            particleStart = 0;
            particleCount = 0;
        }

        public void removeDeadParticles(float totalTime)
        {
            time = totalTime;
            while (particleCount > 0)
            {
                // A particle expires once the time since its start (Y) exceeds its lifetime (Z);
                // removal stops at the first live particle, so expired particles behind a
                // longer-lived one stay until it expires.
                if (!(totalTime - particles[particleStart].particleData.Y > particles[particleStart].particleData.Z))
                {
                    break;
                }
                advance();
                particleCount--;
            }
        }

        public void addParticles(int count, float totalTime)
        {
            // Emission is capped at the free slots; when the buffer is full nothing is added, but
            // the emission time still moves forward.
            int free = particles.Length - particleCount;
            if (free < count)
            {
                count = free;
            }

            // The initializer gets the index after the newest particle and the count; with 10
            // slots, particleStart 7 and 5 live, writing starts at index 2. Wrapping past the
            // array end is left to the initializer.
            initStrategy.init(particles, getPosition(particleCount), count, totalTime);
            particleCount += count;

            lastAdditionTime = totalTime;
            time = totalTime;
        }

        public void addParticlesTime(float totalTime)
        {
            float timeInterval = totalTime - lastAdditionTime;
            if (timePerEmission>0)
            {
                // Only whole emission periods count: an interval of 0.35 with 0.1 per emission
                // gives 3, and the leftover 0.05 is dropped when lastAdditionTime resets. A zero
                // or negative period emits nothing.
                int p = (int)(timeInterval / timePerEmission);
                if (p > 0)
                {
                    lastAdditionTime = totalTime;
                    addParticles(p, totalTime);
                }
            }
            time = totalTime;
        }

        public void update(float totalTime)
        {
            // Expired particles are removed before new ones are added, so freed slots can be
            // reused in the same update.
            removeDeadParticles(totalTime);

            //Add particles based on time because the system is time dependent 
            if (addingParticles)
            {
                addParticlesTime(totalTime);
            }
        }

        public void Draw(GameTime time)
        {
            // Nothing is drawn, and no render state is pushed, when no particles are live.
            if (particleCount < 1)
            {
                return;
            }
            renderStrategy.push(device);

            // The shared matrix in slot 0 is set to this system's transform before the feed and
            // commit.
            BCGlobalInfo.instance.setMatrix(0,getTransform());
            effect.updateFeed(this);
            device.VertexDeclaration = BCParticle.getDeclaration(device);
            effect.getEffect().CommitChanges();
            effect.getEffect().Begin();
            {
                EffectPass pass;
                for (int i = 0; i < effect.getEffect().CurrentTechnique.Passes.Count; i++)
                {
                    pass = effect.getEffect().CurrentTechnique.Passes[i];
                    pass.Begin();
                    // A run that ends before the array end is drawn in one call; otherwise it is
                    // split, so 10 slots, start 7 and 5 live give indices 7 to 9, then 0 to 1.
                    // When the run ends exactly at the array end, the second count is zero and
                    // only one call is made.
                    if (particleStart + particleCount < particles.Length)
                    {
                        device.DrawUserPrimitives<BCParticle>(PrimitiveType.PointList, particles, particleStart, particleCount);
                    }
                    else
                    {
                        int count1 = particles.Length - particleStart;
                        int count2 = particleCount - count1;
                        if (count1 > 0)
                        {
                            device.DrawUserPrimitives<BCParticle>(PrimitiveType.PointList, particles, particleStart, count1);
                        }
                        if (count2 > 0)
                        {
                            device.DrawUserPrimitives<BCParticle>(PrimitiveType.PointList, particles, 0, count2);
                        }
                    }
                    pass.End();
                }
            }
            effect.getEffect().End();
            renderStrategy.pop(device);
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // Parameter handles are cached per effect in this feeder's slot.
            BCParticleSystemParameters parameters = (BCParticleSystemParameters)effect.getParametersList()[getGlobalPosition()];
            if (parameters == null)
            {
                parameters = new BCParticleSystemParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parameters;
            }
            parameters.timeParameter.SetValue(time);
            // Each part feeds its own parameters into the same effect, with no caller passed.
            foreach (BCEffectFeeder part in parts)
            {
                part.feed(effect,null);
            }
        }

        public object getFeedParameter(String name)
        {
            // Only the texture key is answered; every other name yields null.
            if (name.Equals("tex.tex"))
            {
                return texture;
            }
            return null;
        }
    }
}
