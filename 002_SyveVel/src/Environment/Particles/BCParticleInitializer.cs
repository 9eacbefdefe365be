/*
 * Base for particle setup; the batch init treats the array as a ring, so length 4, start 3, count
 * 2 initializes slots 3 then 0.
 */
using System;
namespace SyveVel.Environment.Particles
{
public abstract class BCParticleInitializer
{
	
	public abstract void init(ref BCParticle particle, float time);

	public void init(BCParticle[] particles, int start, int count, float time)
	{
		while (count > 0)
		{
			init(ref particles[start], time);
			start = advance(start, particles.Length);
			count--;
		}
	}

	private int advance(int pos, int length)
	{
		pos++;
		if (pos == length)
		{
			return 0;
		}
		return pos;
	}
}

}
