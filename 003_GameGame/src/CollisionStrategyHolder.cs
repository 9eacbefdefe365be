/*
 * Declares a collision strategy contract whose one method receives a Spawner_CP instance.
 */
using Game.Game.Encounters.GameObjects.Spawners;

namespace Game.Game {
	namespace CollisionStrategies {
		public interface CollisionStrategyHolder {
			void LevelColor(Spawner_CP spawner);
		}
	}
}
