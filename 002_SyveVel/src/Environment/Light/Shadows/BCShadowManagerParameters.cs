/*
 * Caches the handles of the four shadow parameters an effect exposes. They are looked up once by
 * name when the shadow manager first feeds that effect.
 */
using SyveVel.Effects;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Light.Shadows
{
    public class BCShadowManagerParameters
    {
        public EffectParameter EPSILONParameter;
        public EffectParameter lbrAmmountParameter;
        public EffectParameter mapSizeParameter;
        public EffectParameter shadowMapParameter;

        public BCShadowManagerParameters(BCEffect effect)
        {
            this.shadowMapParameter = effect.getEffect().Parameters["shadowMap"];
            this.EPSILONParameter = effect.getEffect().Parameters["EPSILON"];
            this.mapSizeParameter = effect.getEffect().Parameters["mapSize"];
            this.lbrAmmountParameter = effect.getEffect().Parameters["lbrAmmount"];
        }
    }
}
