/*
 * Defines an animated-mesh visual part for spawners, deriving from Spawner_VP and holding a melee
 * goal resolver, a melee weapon and a player weapon.
 */
namespace Game.Game.Encounters.GameObjects.Spawners.ConcreteVisualParts
{
	using Agents.UpdateManagers.AI.Goals;
	using GameManagement.ConcreteGameData.Weapons;
	using Agents.ActionDriven.CommonActions.Anthropomorphic.Weapons.SceneObjects.Melee;

	public class SpawnerAnimatedMesh_VP : Spawner_VP
	{
		private MeleeGoalResolver parent;
		private MeleeWeapon meleeWeapon;
		private PlayerWeapon playerWeapon;
	}
}
