/*
 * Sets up each particle at one fixed position and color, drawing size, lifetime, a custom value
 * and velocity at random between configured bounds.
 */
using SyveVel.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Particles.Initializers
{
public class BCFixedInitializer : BCParticleInitializer
{

	protected BCRandomUtil random;

	public Vector4 position;
	public float maxTime;
	public Color color;
	public float minSize;
	public float maxSize;
	public float minCustom;
	public float maxCustom;
	public Vector4 minVel;
	public Vector4 maxVel;
	/// <summary>
	/// Multiplies size, custom value and velocity, but not position or lifetime.
	/// </summary>
	public float scale = 1.0f;

	public BCFixedInitializer(Vector4 position, float maxTime, Color color, float minSize, float maxSize, float minCustom, float maxCustom, Vector4 minVel, Vector4 maxVel)
	{
		random = new BCRandomUtil();
		this.position = position;
		this.maxTime = maxTime;
		this.color = color;
		this.minSize = minSize;
		this.maxSize = maxSize;
		this.minCustom = minCustom;
		this.maxCustom = maxCustom;
		this.minVel = minVel;
		this.maxVel = maxVel;
	}

	public override void init(ref BCParticle particle, float time)
	{
		particle.position = position;
		particle.particleData.Y = time;
		// Z is drawn between two thirds of maxTime and maxTime: maxTime 3 gives a value between 2
		// and 3. Y stores the time argument as passed.
		particle.particleData.Z = random.getFloat(maxTime / 1.5f, maxTime);
		particle.color = color;
		particle.particleData.X = random.getFloat(minSize, maxSize) * scale;
		particle.particleData.W = random.getFloat(minCustom, maxCustom) * scale;
		particle.velocity.X = random.getFloat(minVel.X, maxVel.X) * scale;
		particle.velocity.Y = random.getFloat(minVel.Y, maxVel.Y) * scale;
		particle.velocity.Z = random.getFloat(minVel.Z, maxVel.Z) * scale;
		// Velocity W is always zero, whatever minVel.W and maxVel.W hold.
		particle.velocity.W = 0f;
	}
}

}
