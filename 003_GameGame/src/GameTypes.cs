// Types that the Game.* pieces of OSD name and nothing else holds; none of their members is called.
namespace Game.AllMenus {
	/// <summary>
	/// Has no members beyond the implicit parameterless constructor, so an instance carries no
	/// state and compares equal only to itself.
	/// </summary>
	public class MenuScreen { }
}
namespace Game.Game.Agents.ActionDriven {
	public class DeadActionInfo { }
}
namespace Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Weapons.SceneObjects.Melee {
	public class MeleeWeapon { }
}
namespace Game.Game.Agents.ActionDriven.CommonActions.Anthropomorphic.Weapons.SceneObjects.Shooting.ConcreteListeners {
	public class SpawnBulletListenerFactory { }
}
namespace Game.Game.Agents.UpdateManagers.AI.Goals {
	public class MoveAndJumpGoalResolver { }
	public class MeleeGoalResolver { }
}
namespace Game.Game.Encounters {
	/// <summary>
	/// Declares no members, so any class or struct can implement it without adding code.
	/// </summary>
	public interface EncounterLoadedListener { }
}
namespace Game.Game.Encounters.GameObjects.Spawners {
	/// <summary>
	/// Empty like Spawner_CP below, yet a separate type, so a reference of one type cannot hold the
	/// other.
	/// </summary>
	public class Spawner_VP { }
	public class Spawner_CP { }
}
namespace Game.Game.Encounters.GameObjects.Static.Util {
	public class EmptyGameObject { }
}
namespace Game.Game.GameManagement.ConcreteGameData {
	public interface PositionResolver { }
	public class AgentGameData { }
}
namespace Game.Game.GameManagement.ConcreteGameData.Weapons {
	public class PlayerWeapon { }
}
