/*
 * Feeds a single "factor" value into a composed particle effect. The EffectParameter lookup is
 * done once per effect and cached in the effect's parameter list at this feeder's global position.
 * feed creates that cache entry on first use and sets factor on every call. getFunction ignores
 * its argument and always asks the base class for the name passed to the constructor.
 */
using System;
using SyveVel.Effects;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects.Composer;

namespace SyveVel.Environment.Particles.Parts
{
    public class BCParticlePow2ResizePartParameters
    {
        public EffectParameter factorParameter;

        public BCParticlePow2ResizePartParameters(BCEffect effect){
            factorParameter = effect.getEffect().Parameters["factor"];
        }
    }

    public class BCParticlePow2ResizePart: BCEffectFeeder {

        public float factor = 1.5f;
        private string functionName;

        public BCParticlePow2ResizePart(){}

        public BCParticlePow2ResizePart(string functionName, float factor){
            this.functionName = functionName;
            this.factor = factor;
        }



        public override BCFunction getFunction(string name){
            return base.getFunction(functionName);
        }



        public override void feed(BCEffect effect, BCParameterHolder caller){
            BCParticlePow2ResizePartParameters parameters = (BCParticlePow2ResizePartParameters)effect.getParametersList()[getGlobalPosition()];
            if (parameters == null){
                parameters = new BCParticlePow2ResizePartParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parameters;
            }
            parameters.factorParameter.SetValue(factor);
            
        }



    }
}
