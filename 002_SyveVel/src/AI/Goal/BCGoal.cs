/*
 * Base for goals driven by an integer status taken from BCGoalStatus, starting as INACTIVE.
 * Subclasses define activation, a per-update process that returns a status, termination and
 * message handling. The subgoal methods do nothing here, so only types that override them accept
 * subgoals.
 */
using Microsoft.Xna.Framework;
using SyveVel.AI.FSM;

namespace SyveVel.AI.Goal
{
	public abstract class BCGoal
	{
		#region Members
		public int status;
		#endregion
		
		#region Constructor
		public BCGoal()
		{
			status = BCGoalStatus.INACTIVE;
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Each of these helpers calls activate only when the status matches: INACTIVE here, and
		/// FAILED or COMPLETED in the next two.
		/// </summary>
		protected void activateIfInactive(GameTime time)
		{
			if (status == BCGoalStatus.INACTIVE)
				activate(time);
		}
		protected void reactivateIfFailed(GameTime time)
		{
			if (status == BCGoalStatus.FAILED)
				activate(time);
		}
		protected void reactivateIfCompleted(GameTime time)
		{
			if (status == BCGoalStatus.COMPLETED)
				activate(time);
		}
		#endregion
		public abstract void reset(GameTime time);
		public abstract void activate(GameTime time);
		public abstract int process(GameTime time);
		public abstract void terminate(GameTime time);
		public abstract bool handleMessage(GameTime time, BCTelegram telegram);
		public virtual void addSubgoalTop(BCGoal subgoal, GameTime gameTime)
		{ }
		public virtual void addSubgoalBottom(BCGoal subgoal, GameTime gameTime)
		{ }
	}
}
