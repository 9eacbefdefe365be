using System;
using Microsoft.Xna.Framework;
using Insulin;
using Insulin.Scene;
using Insulin.Scene.Conditions;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight;
using Insulin.Scene.Object.Collision;
using Insulin.State;
using SyveVel.Script;
using SyveVel.Util.Sort.Octree;

namespace Game.Game {
	/// <summary>
	/// Runs one scene: built on entry from its scene script and octree descriptor, then processed,
	/// drawn and ended once a frame.
	/// </summary>
	public class SceneState : INState {
		public const int ID = 1;
		/// <summary>
		/// Lists of tested collision ids prepared for the scene's parts.
		/// </summary>
		private const int COLLISION_POOL_SIZE = 128;

		private string sceneScript;
		private string octreeDescriptor;
		public INScene<object> scene;

		public SceneState(int id, INEngine engine, string sceneScript, string octreeDescriptor) : base(id, engine) {
			this.sceneScript = sceneScript;
			this.octreeDescriptor = octreeDescriptor;
		}

		public override void enterState() {
			// The per-D pools the scene's conditions and parts hand out from.
			INEffect<object>.prepareBatchLists();
			INCollisionVerifier<object>.resetPools(COLLISION_POOL_SIZE);
			INCollisionVerifier<object>.preparePools();
			INPointLightCondition<object>.init();
			scene = new INScene<object>(new BCPropertyScript(sceneScript), new GameCameraFactory(),
				engine.content.Load<BCIrregularOctreeDescriptor>(octreeDescriptor));
			// Conditions set up their device resources here, on the engine's thread.
			scene.syncInitConditions();
		}

		public override void exitState() {
			scene = null;
		}

		/// <summary>
		/// The scene's update runs with its drawing, on the pool's workers, inside processScene.
		/// </summary>
		public override void update(GameTime time) {
		}

		/// <summary>
		/// Blocks until the frame's update and draw are done, so the engine's shade draws over the
		/// scene.
		/// </summary>
		public override void draw(GameTime time) {
			INCollisionVerifier<object>.replentish();
			scene.processScene(time);
		}

		public override void endDraw() {
			scene.endSceneProcess();
		}

		public override void onActivated(object sender, EventArgs args) {
			scene.camera.onActivated(engine.SCREEN_WIDTH, engine.SCREEN_HEIGHT);
		}
	}
}
