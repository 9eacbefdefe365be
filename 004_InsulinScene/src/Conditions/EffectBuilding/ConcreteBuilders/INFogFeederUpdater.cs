/*
 * Keeps a fog's camera equal to the camera of the part's owner's owner, and reports whether it had
 * to change it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Environment;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INFogFeederUpdater<D> : INFeederUpdater<D> {
		private BCFog fog;
		public INFogFeederUpdater(BCFog fog) {
			this.fog = fog;
		}

		public void reset() {}

		public bool update(GameTime time, INScenePart<D> part) {
			// Reference comparison: true only on the update where the camera object switches,
			// false while it stays the same.
			if (fog.camera != part.owner.owner.camera) {
				fog.camera = part.owner.owner.camera;
				return true;
			}
			return false;
		}
		public string getType() { return "updateable"; }
	}
}
