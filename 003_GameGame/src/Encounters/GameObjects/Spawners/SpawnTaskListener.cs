/*
 * Declares a spawn task listener whose single method maps a name to a MenuScreen.
 */
using Game.Game.Encounters.GameObjects.Spawners;
using Game.AllMenus;

namespace Game.Game.Encounters.GameObjects.Spawners {
	namespace Worker {
		public interface SpawnTaskListener {
			MenuScreen tiveHitTimeLeft(string name);
		}
	}
}
