using Insulin;
using Game.Game;

namespace Game {
	/// <summary>
	/// Sets OSD going: adds the scene state and changes to it, so the engine fades in from its
	/// white screen onto the scene.
	/// </summary>
	public class GameInitializer : INInitializer {
		public void initialize(INEngine engine) {
			engine.addState(new SceneState(SceneState.ID, engine, "Content/scenes/scene", "Content/scenes/octree"));
			engine.changeState(SceneState.ID);
		}
	}
}
