/*
 * Resolves the instancing light feeder's effect parameter handles, one array per kind,
 * index-aligned with the name arrays. A null name array leaves its handle array null, which is how
 * disabled diffuse or spot data appears; feed skips those arrays through the same flags. One
 * instance is built per effect and cached in that effect's parameter slot.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;

	namespace SyveVel.Environment.Light
	{
		public class BCInstancingLightsParameters
		{
			public EffectParameter[] perInstanceColorParameters;
			public EffectParameter[] perInstanceSpotParameters;
			public EffectParameter[] perInstanceVectorParameters;

			public BCInstancingLightsParameters (BCEffect effect, string[] perInstanceColorNames, string[] perInstanceSpotNames, string[] perInstanceVectorNames)
			{
				if(perInstanceColorNames != null) {
					perInstanceColorParameters = new EffectParameter[perInstanceColorNames.Length];
					for(int i = 0 ; i < perInstanceColorNames.Length ; i++) {
						// A name the effect does not declare leaves a null entry here.
						perInstanceColorParameters[i] = effect.getEffect().Parameters[perInstanceColorNames[i]];
					}
				}
				
				if(perInstanceSpotNames != null) {
					perInstanceSpotParameters = new EffectParameter[perInstanceSpotNames.Length];
					for(int i = 0 ; i < perInstanceSpotNames.Length ; i++) {
						perInstanceSpotParameters[i] = effect.getEffect().Parameters[perInstanceSpotNames[i]];
					}
				}
				
				if(perInstanceVectorNames != null) {
					perInstanceVectorParameters = new EffectParameter[perInstanceVectorNames.Length];
					for(int i = 0 ; i < perInstanceVectorNames.Length ; i++) {
						perInstanceVectorParameters[i] = effect.getEffect().Parameters[perInstanceVectorNames[i]];
					}
				}
			}
		}
	}
