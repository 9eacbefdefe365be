/*
 * Each update copies the last frame's elapsed seconds, not the total game time, into the feeder's
 * gTime and always returns true.
 */
using SyveVel.Environment.Texture.Feeder;
using Insulin.Scene.Object;
using Microsoft.Xna.Framework;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INTextureScrollFeederUpdater<D> : INFeederUpdater<D> {
		private BCTimedTextureFeeder feeder;

		public INTextureScrollFeederUpdater(BCTimedTextureFeeder feeder) {
			this.feeder = feeder;
		}
		public bool update(GameTime time, INScenePart<D> part) {
			this.feeder.gTime = (float)time.ElapsedGameTime.TotalSeconds;
			return true;
		}
		public string getType() {
			return "updateable";
		}
		public void reset() { }
	}
}
