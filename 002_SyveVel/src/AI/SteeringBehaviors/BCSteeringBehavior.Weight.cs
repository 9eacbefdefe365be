/*
 * Scales the force from getSteeringForceImpl by behaviorWeight, which defaults to 1, and passes
 * the auxiliary flag through unchanged.
 */
using SyveVel.AI.SkirmishSpace;
using Microsoft.Xna.Framework;
using SyveVel.Util;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.AI.SteeringBehaviors
{
	public abstract partial class BCSteeringBehavior
	{
		#region Members
		public float behaviorWeight = 1;
		public bool behaviorActive = false;
		#endregion

		#region Public Methods
		public void getWeightedSteeringForce(out Vector3 steeringForce, out bool isForceAuxiliary)
		{
			Vector3 possibleSteer;
			getSteeringForceImpl(out possibleSteer, out isForceAuxiliary);

			possibleSteer *= behaviorWeight;
			steeringForce = possibleSteer;
		}
		#endregion
	}
}
