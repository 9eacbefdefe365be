/*
 * Defines a visual squad game object, derived from EmptyGameObject, that keeps primary and
 * secondary move-and-jump goal resolvers.
 */
using Game.Game.Encounters.GameObjects.Static.Util;
using Game.Game.Agents.UpdateManagers.AI.Goals;

namespace Game.Game.Encounters.GameObjects.VisualAids
{
	public class VisualSquad : EmptyGameObject {
		private MoveAndJumpGoalResolver primaryResolver;
		private MoveAndJumpGoalResolver secondaryResolver;
	}
}
