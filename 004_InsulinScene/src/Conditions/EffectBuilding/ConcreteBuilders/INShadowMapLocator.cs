/*
 * Hands out the one shadow manager it holds as the feeder for every entity, tagged updateable and
 * with no changes in batch.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SyveVel.Environment.Light;
using SyveVel.Environment.Light.Shadows;
using SyveVel.Effects;
using SyveVel.Script;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INShadowMapLocator<D> : INFeederLocator<D> {
		private BCShadowManager shadow;
		public INShadowMapLocator(BCShadowManager shadow) {
			this.shadow = shadow;
		}

		public string getFeederName() {
			return "shadowMap";
		}
		public void locateFeederData(string entityId, BCPropertyScript lodScript, 
				out bool changesInBatch, out BCEffectFeeder feeder, out string feederType, 
				out List<INFeederUpdater<D>> updaters) {
			changesInBatch = false;
			feeder = shadow;
			feederType = "updateable";
			// Empty list: no per-part updater touches the shadow manager through this locator.
			updaters = new List<INFeederUpdater<D>>();
		}
	}
}
