using SyveVel.AI.SkirmishSpace;
using Microsoft.Xna.Framework;
using SyveVel.Util;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.AI.SteeringBehaviors
{
	/// <summary>
	/// Base for steering behaviours; subclasses supply the raw force, which is then scaled by the
	/// weight.
	/// </summary>
	public abstract class BCSteeringBehavior
	{
		#region Members
		public BCSkirmishAgent agent;
		public float behaviorWeight;
		public float behaviorMaxForce;
		public bool behaviorActive;
		#endregion

		#region Constructor
		public BCSteeringBehavior(BCSkirmishAgent agent, float behaviorMaxForce)
		{
			this.agent = agent;
			this.behaviorMaxForce = behaviorMaxForce;
			// Default weight of 1 leaves the force unscaled; behaviours start inactive.
			this.behaviorWeight = 1;
			this.behaviorActive = false;
		}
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

		#region Protected Methods
		protected abstract void getSteeringForceImpl(out Vector3 steeringForce, out bool isForceAuxiliary);
		#endregion
	}
}
