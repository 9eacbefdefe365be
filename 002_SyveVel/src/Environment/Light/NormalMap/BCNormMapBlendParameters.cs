/*
 * Resolves by name the effect parameters that the normal map blend feeder sets. This way the name
 * lookups happen once per effect instead of on every feed.
 */
using SyveVel.Effects;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Light.NormalMap
{
    public class BCNormMapBlendParameters
    {
        public EffectParameter inverseAttenParameter;
        public EffectParameter normalMapBlendParameter;
        public EffectParameter normalMapBlendScaleParameter;
        public EffectParameter normalMapBParameter;
        public EffectParameter normalMapBScaleParameter;
        public EffectParameter normalMapGParameter;
        public EffectParameter normalMapGScaleParameter;
        public EffectParameter normalMapRParameter;
        public EffectParameter normalMapRScaleParameter;

        /// <summary>
        /// Each field holds the handle whose name matches it, except inverseAttenParameter, which
        /// reads "inverseAtten". The strings must match the shader's parameter names exactly.
        /// </summary>
        public BCNormMapBlendParameters(BCEffect effect)
        {
            this.normalMapRParameter = effect.getEffect().Parameters["normalMapR"];
            this.normalMapGParameter = effect.getEffect().Parameters["normalMapG"];
            this.normalMapBParameter = effect.getEffect().Parameters["normalMapB"];
            this.normalMapBlendParameter = effect.getEffect().Parameters["normalMapBlend"];
            this.normalMapRScaleParameter = effect.getEffect().Parameters["normalMapRScale"];
            this.normalMapGScaleParameter = effect.getEffect().Parameters["normalMapGScale"];
            this.normalMapBScaleParameter = effect.getEffect().Parameters["normalMapBScale"];
            this.normalMapBlendScaleParameter = effect.getEffect().Parameters["normalMapBlendScale"];
            this.inverseAttenParameter = effect.getEffect().Parameters["inverseAtten"];
        }
    }
}
