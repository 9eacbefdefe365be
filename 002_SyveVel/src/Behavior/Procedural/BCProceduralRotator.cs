/*
 * Advances three angles with elapsed game time and builds a matrix that offsets by radix along Z
 * and then rotates about X, Y and Z. Call rotate, or the overload taking GameTime, once per frame.
 */
namespace SyveVel.Behavior.Procedural
{
	using System;
	
	using Microsoft.Xna.Framework;
	
	/// <summary>
	/// Un componente que aplica rotaciones constantes por un eje n dimensional
	/// a una matriz determinada cada frame
	/// </summary>
	public class BCProceduralRotator
	{
		private float radix;
		private float dx;
		private float dy;
		private float dz;
		private float decimator;
		private float ax, ay, az;

		public BCProceduralRotator(float radix, float dx, float dy, float dz, float decimator)
		{
			this.radix = radix;
			this.dx = dx;
			this.dy = dy;
			this.dz = dz;
			this.decimator = decimator;
		}
	
		public void rotate(GameTime time)
		{
			// Each step adds rate times elapsed milliseconds over decimator, so dx 1, 16 ms and
			// decimator 1000 add 0.016 rad. Only angles that reach 2π are wrapped.
			ax += this.dx * (float)time.ElapsedGameTime.Milliseconds / decimator;
			ay += this.dy * (float)time.ElapsedGameTime.Milliseconds / decimator;
			az += this.dz * (float)time.ElapsedGameTime.Milliseconds / decimator;
			ax = ax < Math.PI * 2 ? ax : ax % (2.0f * (float)Math.PI);
			ay = ay < Math.PI * 2 ? ay : ay % (2.0f * (float)Math.PI);
			az = az < Math.PI * 2 ? az : az % (2.0f * (float)Math.PI);
		}
	
		public Matrix getRotationMatrix()
		{
			return Matrix.CreateTranslation(0, 0, this.radix) *
				Matrix.CreateRotationX(ax) *
				Matrix.CreateRotationY(ay) *
				Matrix.CreateRotationZ(az);
		}
	
		public Matrix getRotationMatrix(GameTime time)
		{
			this.rotate(time);
			return getRotationMatrix();
		}
	}
}
