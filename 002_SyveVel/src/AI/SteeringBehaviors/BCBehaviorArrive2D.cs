#region using directives

using System;
using SyveVel.AI.SteeringBehaviors.Util;
using SyveVel.AI.SkirmishSpace;
using Microsoft.Xna.Framework;
using SyveVel.Debug;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace SyveVel.AI.SteeringBehaviors
{
	/// <summary>
	/// This class represent the arrive behavior of a game agent based on 
	/// "Steering Behaviors For Autonomous Characters" by Craig Reynolds.
	/// </summary>
	public class BCBehaviorArrive2D : BCSteeringBehavior, BCTargetResolver
	{
		#region Fields
		/// <summary>
		/// Defines the target position.
		/// </summary>
		public Vector2 targetPos;

		/// <summary>
		/// Defines the stop distance.
		/// </summary>
		public float stopDistance;
		#endregion

		#region Constructor
		/// <summary>
		/// Construct an arrive steering behavior.
		/// </summary>
		/// <param name="agent">Defines the agent which will have this behavior.</param>
		/// <param name="behaviorMaxForce">Defines the maximum force of this behavior.</param>
		/// <param name="targetPos">Defines the position to arrive at.</param>
		/// <param name="stopDistance">Defines the distance within which the force decreases.</param>
		public BCBehaviorArrive2D(BCSkirmishAgent agent, float behaviorMaxForce, 
			Vector2 targetPos, float stopDistance)
			: base(agent, behaviorMaxForce)
		{
			this.targetPos = targetPos;
			this.stopDistance = stopDistance;
		}
		#endregion

		#region Implementation of BCSteeringBehavior
		/// <summary>
		/// Force grows with distance up to behaviorMaxForce: with stopDistance 4, at distance 2 it
		/// is half the maximum; beyond 4 it is full.
		/// </summary>
		protected override void getSteeringForceImpl(out Vector3 steeringForce, 
			out bool isForceAuxiliary)
		{
			isForceAuxiliary = false;

			// calculate the vector from the agent to the target
			Vector2 fromTarget = targetPos - agent.getPosition2D();

			//if we are there...do nothing
			if (fromTarget == Vector2.Zero)
			{
				steeringForce = Vector3.Zero;
				return;
			}
			
			//calculate the desired force
			float distance = fromTarget.Length();
			// stopDistance must be non-zero, or the ratio becomes infinite or NaN.
			float forceToApply = behaviorMaxForce * Math.Min(distance / 
				stopDistance, 1.0f);
			Vector2 force = fromTarget / distance * forceToApply;
			steeringForce = new Vector3(force.X, 0, force.Y);
		}
		#endregion


		#region Implementation of BCTargetResolver
		public Vector2 getTarget()
		{
			return targetPos;
		}
		#endregion
	}
}
