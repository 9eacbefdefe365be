/*
 * Feeds a particle rotation speed into an effect's angularVelocity parameter and picks its effect
 * function by a name fixed at construction. As a particle system part it is asked for its function
 * with a null name, which this override replaces with its stored name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Effects.Composer;

namespace SyveVel.Environment.Particles.Parts
{
    public class BCParticleRotationPartParameter
    {
        public EffectParameter angularVelocityParameter;
        public BCParticleRotationPartParameter(BCEffect effect)
        {
            angularVelocityParameter = effect.getEffect().Parameters["angularVelocity"];
        }
    }

    public class BCParticleRotationPart : BCEffectFeeder
    {
        String functionName;
        /// <summary>
        /// The speed defaults to 0.5 when the parameterless constructor is used, and that
        /// constructor leaves the function name null.
        /// </summary>
        public float angularVelocity = .5f;

        public BCParticleRotationPart()
        {

        }

        public BCParticleRotationPart(String functionName,float angularVelocity)
        {
            this.functionName = functionName;
            this.angularVelocity = angularVelocity;
        }

        public override BCFunction getFunction(String name)
        {
            // The requested name is ignored in favor of the name given to the constructor.
            return base.getFunction(functionName);
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // The parameter handle is looked up on the first feed for an effect and cached in that
            // effect's slot for this feeder.
            BCParticleRotationPartParameter param = (BCParticleRotationPartParameter)effect.getParametersList()[getGlobalPosition()];
            if (param == null)
            {
                param = new BCParticleRotationPartParameter(effect);
                effect.getParametersList()[getGlobalPosition()] = param;
            }
            param.angularVelocityParameter.SetValue(angularVelocity);
        }
    }
}
