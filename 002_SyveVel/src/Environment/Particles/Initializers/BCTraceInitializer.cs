/*
 * Places each new particle at a random point on the segment the source moved along between its
 * last two update calls, then lets the fixed initializer fill in the rest.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Particles.Initializers
{
public class BCTraceInitializer : BCFixedInitializer
{

	public Vector4 previousPosition;
	public Vector4 currentPosition;

	public BCTraceInitializer(float maxTime, Color color, float minSize, float maxSize, float minCustom, float maxCustom, Vector4 minVel, Vector4 maxVel, Vector4 previousPosition, Vector4 currentPosition) : base(new Vector4(0, 0, 0, 1.0f), maxTime, color, minSize, maxSize, minCustom, maxCustom, minVel, maxVel)
	{
		this.previousPosition = previousPosition;
		this.currentPosition = currentPosition;
	}

	public override void init(ref BCParticle particle, float time)
	{
		float distance = Vector4.Distance(previousPosition, currentPosition);
		if (distance > 0)
		{
			// getFloat(0, distance) divided by distance is a fraction along the segment: distance
			// 4 and a draw of 1 put the particle a quarter of the way from previousPosition.
			position = Vector4.Lerp(previousPosition, currentPosition, random.getFloat(0, distance) / distance);
		}
		else
		{
			position = currentPosition;
		}
		base.init(ref particle, time);
	}

	public void update(Vector4 currentPosition)
	{
		previousPosition = this.currentPosition;
		this.currentPosition = currentPosition;
	}
}

}
