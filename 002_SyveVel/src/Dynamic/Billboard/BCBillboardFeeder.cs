/*
 * Feeder for billboard effects whose feed sets no effect parameters, leaving the effect unchanged.
 */
using SyveVel.Effects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

	namespace SyveVel.Dynamic.Billboard
	{
		public class BCBillboardFeeder : BCEffectFeeder
		{
			public BCBillboardFeeder ()
			{
			}
			
			public override void feed (BCEffect effect, BCParameterHolder caller)
			{
			}
		}
	}
