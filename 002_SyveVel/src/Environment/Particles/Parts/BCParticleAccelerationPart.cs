/*
 * Feeds a constant four-component acceleration into the shader parameter "acceleration". The
 * parameter handle is looked up on the first feed for an effect and cached in that effect's
 * parameter list at this part's global position. Later feed calls reuse the cached handle and only
 * set the value.
 */
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SyveVel.Environment.Particles.Parts
{
    public class BCParticleAccelerationPartParameters
    {
        public EffectParameter accelerationParameter;
        
        public BCParticleAccelerationPartParameters(BCEffect effect) 
        {           
            this.accelerationParameter = effect.getEffect().Parameters["acceleration"];
        }

    }

    public class BCParticleAccelerationPart : BCEffectFeeder
    {
        public Vector4 acceleration;
        private String functionName;

        public BCParticleAccelerationPart()
        {
        }

        public BCParticleAccelerationPart(String functionName, Vector4 acceleration)
        {
            this.functionName = functionName;
            this.acceleration = acceleration;
        }

        /// <summary>
        /// Ignores the requested name and passes the function name given at construction to the
        /// base class. With the parameterless constructor that name is null.
        /// </summary>
        public override BCFunction getFunction(string name)
        {
            return base.getFunction(this.functionName);
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            BCParticleAccelerationPartParameters accelerationParameters = (BCParticleAccelerationPartParameters)effect.getParametersList()[this.getGlobalPosition()];
            // An empty slot means this part has not yet fed this effect.
            if (accelerationParameters == null)
            {
                accelerationParameters = new BCParticleAccelerationPartParameters(effect);
                effect.getParametersList()[this.getGlobalPosition()] = accelerationParameters;
            }

            accelerationParameters.accelerationParameter.SetValue(this.acceleration); 
        }
    }

}
