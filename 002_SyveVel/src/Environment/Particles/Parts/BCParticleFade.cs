/*
 * Effect feeder that looks up the function named at construction whatever name is requested, and
 * feeds no parameters.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Effects.Composer;

namespace SyveVel.Environment.Particles.Parts
{
    public class BCParticleFade : BCEffectFeeder
    {
        private string functionName;
        public BCParticleFade()
        {
        }
        public BCParticleFade(string functionName)
        {
            this.functionName = functionName;
        }
        /// <summary>
        /// With the parameterless constructor the lookup receives a null name.
        /// </summary>
        public override BCFunction getFunction(string name)
        {
            return base.getFunction(functionName);
        }

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
        }
    }
}
