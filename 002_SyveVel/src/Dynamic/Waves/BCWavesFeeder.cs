/*
 * Pushes wave settings (amplitude, frequency and phase arrays, a time and a modulation factor)
 * into an XNA effect's shader parameters. On first use the feeder creates the parameter handles
 * and stores them in the effect's parameter list at its global position. Each later feed reuses
 * them and sets every value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SyveVel.Effects;


namespace SyveVel.Dynamic.Waves
{
    public class BCWavesFeederParameters
    {
        public EffectParameter aParameter;
        public EffectParameter kParameter;
        public EffectParameter pParameter;

        public EffectParameter gTimeParameter;
        public EffectParameter gModulerParameter;

        /// <summary>
        /// Looks up the handles by shader name once, so repeated feeds skip the string lookups.
        /// </summary>
        public BCWavesFeederParameters(BCEffect effect)
        {
            aParameter = effect.getEffect().Parameters["a"];
            kParameter = effect.getEffect().Parameters["k"];
            pParameter = effect.getEffect().Parameters["p"];

            gTimeParameter = effect.getEffect().Parameters["gTime"];
            gModulerParameter = effect.getEffect().Parameters["gModuler"];
        }
    }

    public class BCWavesFeeder : BCEffectFeeder
    {
        /// <summary>
        /// These defaults are sent as whole arrays to the shader parameters a, k and p.
        /// </summary>
        public float[] amplitudes = { 2, 1 };
        public float[] frequencies = { 1, 2 };
        public float[] phases = { 0, 1 };

        public float gTime;
        public float gModuler = 1;

        public override void feed(BCEffect effect, BCParameterHolder caller)
        {
            // This slot stays null until this feeder's first feed fills it.
            BCWavesFeederParameters eP = (BCWavesFeederParameters)effect.getParametersList()[this.getGlobalPosition()];

            if (eP == null)
            {
                eP = new BCWavesFeederParameters(effect);
                effect.getParametersList()[this.getGlobalPosition()] = eP;
            }

            eP.aParameter.SetValue(this.amplitudes);
            eP.kParameter.SetValue(this.frequencies);
            eP.pParameter.SetValue(this.phases);

            eP.gTimeParameter.SetValue(this.gTime);
            eP.gModulerParameter.SetValue(this.gModuler);
        }


    }
}
