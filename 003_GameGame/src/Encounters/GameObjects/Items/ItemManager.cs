using Game.Game.Encounters.GameObjects.Static.Util;
using Game.Game.Collisions;
using Game.Game.Agents.ActionDriven.CollisionActions;
using Game.Game.Agents.ActionDriven.CollisionActions.CollisionActionInfos;
using Game.Game.GameManagement;
using Game.Game.Agents;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Commands.Movement;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic;
using Game.Game.GameManagement.ConcreteGameData.Health;
using Game.Game.Agents.UpdateManagers.AI.Variables.Imp;
using Game.Game.Agents.ActionDriven;
using Game.Game.Agents.UpdateManagers.Player.Trees.Implementation;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Commands;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Weapons.SceneObjects;
using Game.Game.Agents.ActionDriven.CommonActions;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.GunSeats;
using Game.Game.GameManagement.ConcreteGameData.Weapons;
using Insulin.MathX;
using Game.Game.Encounters.GameObjects.Spawners.ConcreteSpawnTasks;
using Game.Game.UI.Screens.Events;
using Game.Game.Settings;
using Game.Game.Agents.UpdateManagers.ParabolaPowered.Prediction;
using Game.Game.GameManagement.Moves;
using Game.Game.Agents.ActionDriven.Actions.GroundMove;
using Insulin;
using Game.Game.Agents.UpdateManagers.Player;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Weapons.SceneObjects.Shooting;
using Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Weapons.SceneObjects.Shooting.ConcreteListeners;
using Game.Game.GameManagement.ConcreteGameData.Weapons.WeaponEffects;
using Game.Game.Encounters.GameObjects.Spawners;
using SyveVel.Util;
using Game.Game.Encounters.GameObjects.Items.ConcreteItemBehaviors.Init;
using Game.Game.Agents.UpdateManagers.AI;
using Game.Game.Agents.UpdateManagers.AI.Initializers;
using Game.PredefinedNamespaces;
using Game.Game.Encounters.GameObjects.Spawners.ConcreteVisualParts;
using Game.Game.Agents.UpdateManagers.AI.Goals;
using Game.Game.Encounters.GameObjects.Weapons;
using Game.Game.Encounters.GameObjects.Bullet.Movement;
using Game.Game.Encounters.GameObjects.Items.ConcreteItemBehaviors;
using Game.Game.Encounters.Coverings;
using Game.Game.Encounters.Coverings.MeshManagers.Builders;
using Game.Game.Encounters.GameObjects.Spawners.Instantiation;
using Game.Game.Encounters.GameObjects.Spawners.Worker;
using Game.Game.Store.DataResolvers;

namespace Game.Game.Encounters.GameObjects.Items
{
	/// <summary>
	/// The using list is broad, but the class body declares only the two fields below.
	/// </summary>
	public class ItemManager
	{
		/// <summary>
		/// Private reference to a goal resolver; the same type is also held by VisualSquad, so the
		/// two may share one resolver.
		/// </summary>
		private MoveAndJumpGoalResolver moveAndJumpGoalResolver;
		/// <summary>
		/// Private factory reference; nothing in the class body assigns it.
		/// </summary>
		private SpawnBulletListenerFactory spawnBulletListenerFactory;
	}
}
