using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Animation;
using SyveVel.Common.Vertex;
using SyveVel.Common;

namespace SyveVel.Environment.Particles.Parts
{
    /// <summary>
    /// Defines the strategy of load the oscillation parameters.
    /// </summary>
    public class BCParticleOscillationPartParameters
    {
        /// <summary>
        /// Hnadles the frequency parameter.
        /// </summary>
        public EffectParameter frequencyParameter;
        /// <summary>
        /// Handles the span parameter.
        /// </summary>
        public EffectParameter spanParameter;

        /// <summary>
        /// Loads the parameters from an effect.
        /// </summary>
        /// <param name="effect"></param>
        public BCParticleOscillationPartParameters(BCEffect effect)
        {
            // These names must match the shader's parameters; missing ones are null and fail in
            // feed.
            frequencyParameter = effect.getEffect().Parameters["frequency"];
            spanParameter = effect.getEffect().Parameters["span"];
        }
    }

    /// <summary>
    /// Represents an oscillation effect on the particle's velocity.
    /// </summary>
    public class BCParticleOscillationPart : BCEffectFeeder
    {
        /// <summary>
        /// The function name of this effect.
        /// </summary>
        String functionName;
        /// <summary>
        /// The frequency of the oscillation.
        /// </summary>
        public float frequency = 6;
        /// <summary>
        /// The span of the oscillation.
        /// </summary>
        public float span = 1;

        /// <summary>
        /// Creates a new empty particle oscillator.
        /// </summary>
        public BCParticleOscillationPart()
        {
            
        }

        /// <summary>
        /// Creates a new part configured to modify particles velocity with oscillations.
        /// </summary>
        /// <param name="functionName">The name of the function.</param>
        /// <param name="frequency">The frequency of the oscillation.</param>
        /// <param name="span">The span of the oscillation.</param>
        public BCParticleOscillationPart(String functionName, float frequency, float span)
        {
            // The function name is the only one used by getFunction, whatever name is asked for.
            this.functionName = functionName;
            this.frequency = frequency;
            this.span = span;
        }

        /// <summary>
        /// See BCEffectFeeder.getFunction()
        /// </summary>
        public override BCFunction getFunction(string name)
        {
            // The name argument is ignored, so every lookup resolves to this part's configured
            // function.
            return base.getFunction(functionName);
        }

        /// <summary>
        /// See BCEffectFeeder.feed()
        /// </summary>
        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // The parameter wrapper is cached per effect in the slot given by getGlobalPosition,
            // and created on first use.
            BCParticleOscillationPartParameters parameters = (BCParticleOscillationPartParameters)effect.getParametersList()[getGlobalPosition()];
            if (parameters == null)
            {
                parameters = new BCParticleOscillationPartParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parameters;
            }

            // Both values are pushed on every feed, so changes to the public fields apply on the
            // next draw.
            parameters.frequencyParameter.SetValue(frequency);
            parameters.spanParameter.SetValue(span);
        }
    }
}
