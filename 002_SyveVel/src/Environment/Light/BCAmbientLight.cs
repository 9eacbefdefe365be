/*
 * Feeds an effect's "amb" parameter from a base colour, a multiplier, and the calling holder's
 * material.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Mesh;

namespace SyveVel.Environment.Light
{
	public class BCAmbientLightParameters {
		public EffectParameter ambParameter;
		
		public BCAmbientLightParameters(BCEffect effect)
		{
			this.ambParameter = effect.getEffect().Parameters["amb"];
		}
	}
	
	public class BCAmbientLight : BCEffectFeeder
	{
		public const string NAME = "Shader.Light.Ambient";
		public Color ambientBase = new Color(0, 0, 0, 0);
		public Color ambientMultiplier = new Color(64, 64, 64, 255);
		
		public override void feed(BCEffect effect, BCParameterHolder caller)
		{
			// The parameter wrapper is cached in the effect's list at this feeder's global
			// position and created on first use.
			BCAmbientLightParameters bcParams = (BCAmbientLightParameters)effect.getParametersList()[getGlobalPosition()];
			if (bcParams==null) {
				bcParams = new BCAmbientLightParameters(effect);
				effect.getParametersList()[getGlobalPosition()] = bcParams;
			}
			// Without a "lght.mtrl" material nothing is set, and the shader keeps its previous
			// value.
			BCMaterialBase matrBase = (BCMaterialBase)caller.getFeedParameter("lght.mtrl");
			if (matrBase!=null) {
				// Per channel the value is base/255 + multiplier*amb/65536 + emit/255. With the
				// default multiplier 64 and material ambient 255, the middle term is 64*255/65536,
				// about 0.25, so the material's ambient contributes roughly a quarter.
				bcParams.ambParameter.SetValue(new Vector4(ambientBase.R/255f+ambientMultiplier.R*matrBase.amb.R/65536f+matrBase.emit.R/255f,
					ambientBase.G/255f+ambientMultiplier.G*matrBase.amb.G/65536f+matrBase.emit.G/255f,
					ambientBase.B/255f+ambientMultiplier.B*matrBase.amb.B/65536f+matrBase.emit.B/255f,
					ambientBase.A/255f+ambientMultiplier.A*matrBase.amb.A/65536f+matrBase.emit.A/255f));
			}
		}
	}
}
