/*
 * Defines a player command grouping class that keeps one private PlayerWeapon reference.
 */
namespace Game.Game {
	namespace Agents {
		namespace UpdateManagers {
			namespace Player {
				using GameManagement.ConcreteGameData.Weapons;

				public class CommandGroup {
					private PlayerWeapon playerWeapon;
				}
			}
		}
	}
}
