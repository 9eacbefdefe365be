/*
 * Spawns particles on a ring around the initializer's position and sends them outward from its
 * centre. Each init shifts the shared position by a random ring point, lets the base initializer
 * place the particle, then restores the centre. Velocity is the unit direction from centre to
 * particle, scaled per axis.
 */
using System;
using Microsoft.Xna.Framework;

namespace SyveVel.Environment.Particles.Initializers
{
	public class BCCircleInitializer : BCFixedInitializer
	{
		public static int PLANE_XY = 0;
		public static int PLANE_XZ = 1;
		public static int PLANE_YZ = 2;
		
		public float minRadix, maxRadix, minW, maxW;
		
		public Vector3 speedScales;
		/// <summary>
		/// Not set by the constructor, so it stays 0 (PLANE_XY) unless assigned.
		/// </summary>
		public int rotationPlane;
	
		public BCCircleInitializer(float maxTime, Microsoft.Xna.Framework.Graphics.Color color, float minSize, float maxSize,
			float minCustom, float maxCustom, float minRadix, float maxRadix, float minW, float maxW, Vector3 speedScales) : 
			base(new Vector4(0f, 0f, 0f, 1f), maxTime, color, minSize, maxSize, minCustom, maxCustom, new Vector4(0f, 0f, 0f, 0f), new Vector4(0f, 0f, 0f, 0f))
		{
			this.minRadix = minRadix;
			this.maxRadix = maxRadix;
			this.minW = minW;
			this.maxW = maxW;
			this.speedScales = speedScales;
		}

		public override void init(ref BCParticle particle, float time)
		{
			// position is a shared field, so its value is saved and restored after base.init to
			// keep offsets from accumulating across particles.
			Vector4 position_ = position;
			if (rotationPlane == PLANE_XZ) {
				// The first two arguments span the ring plane and the third receives the
				// minW..maxW offset, so for XZ the ring lies in X and Z, with Y as the offset
				// axis.
				modify(ref position.X, ref position.Z, ref position.Y);
			} else if (rotationPlane == PLANE_YZ) {
				modify(ref position.Y, ref position.Z, ref position.X);
			} else {
				modify(ref position.X, ref position.Y, ref position.Z);
			}
			position.W = 1f;
			base.init(ref particle, time);
			position = position_;
			
			Vector4 velocity = particle.position - position;
			velocity.Normalize(); //Shouldn't be zero
			particle.velocity = velocity;
			// Each axis is multiplied by speedScales times scale, so a zero component confines
			// motion to the other axes.
			particle.velocity.X = particle.velocity.X*(speedScales.X*scale);
			particle.velocity.Y = particle.velocity.Y*(speedScales.Y*scale);
			particle.velocity.Z = particle.velocity.Z*(speedScales.Z*scale);
		}
		
		/// <summary>
		/// The radius lies between minRadix and maxRadix and the angle between 0 and 2π, both
		/// multiplied by scale where noted. For example, with radius 2 and angle π/2, c1 gains
		/// about 0 and c2 gains 2.
		/// </summary>
		private void modify(ref float c1, ref float c2, ref float c3)
		{
			float rad = random.getFloat(minRadix, maxRadix)*scale;
			float alpha = random.getFloat(0f, (float)Math.PI*2f);
			c1 += rad * (float)Math.Cos(alpha);
			c2 += rad * (float)Math.Sin(alpha);
			c3 += random.getFloat(minW, maxW)*scale;
		}
	}
}
