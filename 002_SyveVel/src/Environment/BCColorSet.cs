/*
 * Feeds a single base color into an effect's baseColor parameter, with the color set in code or
 * parsed from a text command. The parameter lookup is done once per effect and cached in the
 * effect's parameter list at this feeder's global position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;

namespace SyveVel.Environment
{
    public class BCColorSetParameters
    {
        public EffectParameter baseColorParameter;

        public BCColorSetParameters(BCEffect effect)
        {
            baseColorParameter = effect.getEffect().Parameters["baseColor"];
        }
    }

    public class BCColorSet : BCEffectFeeder
    {
        public const string NAME = "Shader.ColorSet";
        public Vector4 baseColor;

        public BCColorSet()
        {
            baseColor = Color.Black.ToVector4();
        }

        public BCColorSet(Color baseColor)
        {
            this.baseColor = baseColor.ToVector4();
        }
        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // The slot is null on the first feed for this effect; later feeds reuse the cached
            // parameter handle.
            BCColorSetParameters parameters = (BCColorSetParameters)effect.getParametersList()[getGlobalPosition()];
            if (parameters == null)
            {
                parameters = new BCColorSetParameters(effect);
                effect.getParametersList()[getGlobalPosition()] = parameters;
            }
            parameters.baseColorParameter.SetValue(baseColor);
        }

        //The basecolor string has the format [r,g,b,a]
        public override void procaessFeedParameters(string feedParameters)
        {
            // Strips the brackets, so "[255,0,0,255]" becomes four byte values giving the vector
            // (1,0,0,1); fewer than four parts, or a value above 255, throws.
            String colorCommand = feedParameters.Substring(1, feedParameters.Length - 2);
            String[] parseColor = colorCommand.Split(',');
            this.baseColor = new Color(Byte.Parse(parseColor[0]), Byte.Parse(parseColor[1]), Byte.Parse(parseColor[2]), Byte.Parse(parseColor[3])).ToVector4();
        }
    }
}
