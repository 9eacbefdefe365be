/*
 * Integer goal status codes; a new BCGoal starts as INACTIVE.
 */
namespace SyveVel.AI.Goal
{
	public class BCGoalStatus
	{
		public const int ACTIVE = 0;
		public const int INACTIVE = 1;
		public const int COMPLETED = 2;
		public const int FAILED = 3;
	}
}
