/*
 * Declares the item manager class, which imports namespaces spanning agents, weapons, spawners and
 * AI goals but keeps only two private references. One resolves move-and-jump goals and the other
 * produces bullet-spawn listeners, so any item work that needs goal resolution or bullet spawning
 * goes through these two objects.
 */
using Game.Game.Encounters.GameObjects.Static.Util;
using Game.Game.GameManagement;
using Game.Game.Agents;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic;
using Game.Game.Agents.ActionDriven;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Weapons.SceneObjects;
using Game.Game.Agents.ActionDriven.CommonActions;
using Game.Game.GameManagement.ConcreteGameData.Weapons;
using Insulin;
using Game.Game.Agents.UpdateManagers.Player;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Weapons.SceneObjects.Shooting;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Weapons.SceneObjects.Shooting.ConcreteListeners;
using Game.Game.Encounters.GameObjects.Spawners;
using SyveVel.Util;
using Game.Game.Agents.UpdateManagers.AI;
using Game.Game.Encounters.GameObjects.Spawners.ConcreteVisualParts;
using Game.Game.Agents.UpdateManagers.AI.Goals;
using Game.Game.Encounters.GameObjects.Spawners.Instantiation;
using Game.Game.Encounters.GameObjects.Spawners.Worker;

namespace Game.Game.Encounters.GameObjects.Items
{
	public class ItemManager
	{
		/// <summary>
		/// Resolver for move-and-jump goals, the same type VisualSquad holds for its primary and
		/// secondary resolvers.
		/// </summary>
		private MoveAndJumpGoalResolver moveAndJumpGoalResolver;
		/// <summary>
		/// Factory that produces listeners for spawning bullets.
		/// </summary>
		private SpawnBulletListenerFactory spawnBulletListenerFactory;
	}
}
