/*
 * Declares the pool interface; both methods take an instance string and return a MenuScreen.
 */
using Game.Game.Encounters.GameObjects.Spawners;
using Game.AllMenus;

namespace Game.Game.Encounters.GameObjects.Spawners {
	namespace Instantiation {
		public interface GameObjectPool {
			MenuScreen K (string instance);
			MenuScreen N_GROUND_BACK(string instance);
		}
	}
}
