/*
 * Looks up the wave, wave-scale, scroll and inverse attenuation parameters of an effect by name
 * once. Callers then set them through these handles instead of searching the effect's parameter
 * collection each time.
 */
using System;
using SyveVel.Effects;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Light.NormalMap
{
    public class BCNormMapScrollParameters
    {
    public EffectParameter wave0Parameter;
    public EffectParameter wave1Parameter;
    public EffectParameter wave0ScaleParameter;
    public EffectParameter wave1ScaleParameter;
    public EffectParameter scroll0Parameter;
    public EffectParameter scroll1Parameter;
    public EffectParameter inverseAttenParameter;

    /// <summary>
    /// getEffect() must already return the loaded effect, since every lookup goes through it.
    /// </summary>
    public BCNormMapScrollParameters(BCEffect effect)
    {
        wave0Parameter = effect.getEffect().Parameters["wave0"];
        wave1Parameter = effect.getEffect().Parameters["wave1"];
        wave0ScaleParameter = effect.getEffect().Parameters["wave0Scale"];
        wave1ScaleParameter = effect.getEffect().Parameters["wave1Scale"];
        scroll0Parameter = effect.getEffect().Parameters["scroll0"];
        scroll1Parameter = effect.getEffect().Parameters["scroll1"];

        inverseAttenParameter = effect.getEffect().Parameters["inverseAtten"];
    }
    }
}
