/*
 * Defines a position resolver for spawners that keeps a private melee goal resolver.
 */
using Game.Game.Agents.UpdateManagers.AI.Goals;

namespace Game.Game.GameManagement.ConcreteGameData.Target {
	public class SpawnerPositionResolver : PositionResolver {
		private MeleeGoalResolver meleeGoalResolver;
	}
}
