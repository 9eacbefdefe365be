/*
 * Maps a strategy name to a shared instance. Any name other than the two shown returns null, and a
 * null name throws.
 */
#region using directives

using System;

#endregion

namespace SyveVel.AI.SteeringBehaviors.CombinationStrategies
{
	public class BCCombinationStrategyFactory
	{
		#region Methods

		public static BCCombinationStrategy getStrategy(string name)
		{
			if (name.Equals("weighted"))
			{
				return BCWeighted.defaultInstance;
			}
			else if (name.Equals("prioritized-weighted"))
			{
				return BCPrioritizedWeighted.defaultInstance;
			}

			return null;
		}
		#endregion
	}
}
