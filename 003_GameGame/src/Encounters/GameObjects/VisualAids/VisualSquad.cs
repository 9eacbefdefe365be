using Game.Game.SpawnTasks;
using Game.Game.Squads;
using Game.Game.GameManagement.ConcreteGameData.Health;
using Game.Game.Encounters.GameObjects.Static.Util;
using Game.Game.Agents.UpdateManagers.AI.Goals;

namespace Game.Game.Encounters.GameObjects.VisualAids
{
	/// <summary>
	/// Derives from EmptyGameObject and holds two resolvers of the same type as separate fields.
	/// </summary>
	public class VisualSquad : EmptyGameObject {
		private MoveAndJumpGoalResolver primaryResolver;
		private MoveAndJumpGoalResolver secondaryResolver;
	}
}
