/*
 * Places each new particle at a random point on a horizontal rectangle that lies height above
 * center and spans width along X and depth along Z. It overwrites the inherited position before
 * calling the base initializer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SyveVel.Environment.Particles.Initializers{
	public class BCCeilingInitializer : BCFixedInitializer{
		
		public Vector4 center;
		public float height;
		public float width;
		public float depth;

		public BCCeilingInitializer(float maxTime, Color color, float minSize, float maxSize, float minCustom, float maxCustom, Vector4 minVel, Vector4 maxVel,
				                    Vector4 center, float height, float width, float depth) :

			base(new Vector4(0,0,0,1), maxTime, color, minSize, maxSize, minCustom, maxCustom, minVel, maxVel){

			this.center = center;
			this.height = height;
			this.width = width;
			this.depth = depth;
		}

		public override void init(ref BCParticle particle, float time){
			position.Y = center.Y+height;
			// The offset is drawn between -width/2 and width/2, so center.X 10 and width 4 give an
			// X between 8 and 12.
			position.X = center.X+random.getFloat(-width/2,width/2);
			position.Z = center.Z+random.getFloat(-depth/2,depth/2);
			position.W = 1.0f;

			base.init(ref particle, time);
		}
	}
}
