/*
 * Produces a wandering steering force in the XZ plane whose heading drifts along a piecewise sine
 * curve. Each piece covers one quarter of a sine wave over a random period, timed by a private
 * stopwatch rather than by game time. When a piece ends, the phase advances a quarter turn and a
 * new amplitude and period are drawn. The zero heading is also shifted so that the heading
 * continues from where the last piece ended. The force returned always has length behaviorMaxForce
 * and is never marked auxiliary.
 */
using System;
using System.Linq;
using SyveVel.AI.SkirmishSpace;
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace SyveVel.AI.SteeringBehaviors
{
	public class BCBehaviorWander2D : BCSteeringBehavior
	{
		#region Members
		private Random randomGenerator;

		public float radius;

		//used to describe the distribution of values for the period being adjusted
		public float minPeriod;
		public float meanPeriod;

		//probability of an amplitude being selected from a uniform distribution between pi/4 and pi/2,
		//otherwise select an amplitude from a uniform distribution from 0 to 0.1
		public float drasticChangeProbability;

		private float amplitude;
		private float period;
		/// <summary>
		/// Quarter of the sine wave in use; it cycles 0, 1, 2, 3.
		/// </summary>
		private int phaseCount;
		private float phase;
		/// <summary>
		/// Base heading in radians that the sine offset is added to; it starts at a random value in
		/// [0, 2π).
		/// </summary>
		private float zero;

		private Stopwatch functionTimer = new Stopwatch();
		private double functionTimeLeft = -1;
		private double lastTimeStamp;
		#endregion

		#region Constructor
		public BCBehaviorWander2D(BCSkirmishAgent agent, float behaviorMaxForce, float radius, float minPeriod, float meanPeriod, float drasticChangeProbability)
			: base(agent, behaviorMaxForce)
		{
			this.randomGenerator = new Random();
			this.radius = radius;
			this.minPeriod = minPeriod;
			this.meanPeriod = meanPeriod;
			this.drasticChangeProbability = drasticChangeProbability;

			zero = (float)(randomGenerator.NextDouble() * 2 * Math.PI);
			// Period in seconds, uniform in [minPeriod, minPeriod + meanPeriod).
			period = minPeriod + meanPeriod * (float)randomGenerator.NextDouble();
			functionTimeLeft = period;
			amplitude = (float)(randomGenerator.NextDouble() * 0.1f);
			functionTimer.Start();
		}
		#endregion

		#region Overrides
		protected override void getSteeringForceImpl(out Vector3 steeringForce, out bool isForceAuxiliary)
		{
			isForceAuxiliary = false;
			double currentTimeStamp = functionTimer.Elapsed.TotalSeconds;
			double deltaTime = currentTimeStamp - lastTimeStamp;
			lastTimeStamp = currentTimeStamp;

			functionTimeLeft -= deltaTime;

			// Any overshoot past the end of a piece is dropped, and the new piece starts with its
			// full period.
			if (functionTimeLeft < 0)
			{
				phaseCount++;
				if (phaseCount == 4)
					phaseCount = 0;
					
				// Phase is phaseCount times π/2, so each piece covers the next quarter of the sine
				// wave.
				phase = phaseCount / 2.0f * (float)Math.PI;

				//the computation of zero is used to make the function piecewise, preventing discontinuities
				float lastAmplitude = amplitude;
				if (randomGenerator.NextDouble() < drasticChangeProbability)
					amplitude = (float)(Math.PI / 4 + Math.PI / 4 * randomGenerator.NextDouble());
				else
					amplitude = (float)(randomGenerator.NextDouble() * 0.1f);

				// At phaseCount 1 the previous piece ended at its peak, zero + lastAmplitude, and
				// the new piece starts at zero + amplitude. The gap is closed by moving zero; for
				// example, going from 0.05 to 0.9 lowers zero by 0.85. Phase 3 mirrors this at the
				// trough, while phases 0 and 2 start at zero offset and need no shift.
				if (phaseCount == 1)
					zero += lastAmplitude - amplitude;
				else if (phaseCount == 3)
					zero += amplitude - lastAmplitude;

				period = minPeriod + meanPeriod * (float)randomGenerator.NextDouble();
				functionTimeLeft = period;
			}

			// Maps elapsed time to 0..π/2. For example, with period 2 and 0.5 s left, (2 − 0.5) /
			// 2 · π/2 ≈ 1.18 rad.
			float scaleValue = ((period - (float)functionTimeLeft) / period) * ((float)Math.PI / 2.0f);
			//period and (period - (float)functionTimeLeft) are in seconds
			double theta = zero + Math.Sin(scaleValue + phase) * amplitude;
			Vector2 df = new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta));
			df.Normalize();
			df *= behaviorMaxForce;

			// The 2D heading maps X to X and Y to Z, with no vertical component.
			steeringForce = new Vector3(df.X, 0, df.Y);
			steeringForce.Normalize();
			steeringForce *= behaviorMaxForce;
		}
		#endregion
	}
}
