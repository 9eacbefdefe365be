/*
 * Each time feeder data is located, builds a new BCFog from the stored color, start and range,
 * tags it updateable and pairs it with an updater that keeps its camera current.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SyveVel.Environment;
using SyveVel.Effects;
using SyveVel.Script;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INFogFeederLocator<D> : INFeederLocator<D> {
		private Color fogColor;
		private float fogStart;
		/// <summary>
		/// Holds the range value: the builder passes fog-range here and it is written to fogRange.
		/// </summary>
		private float fogEnd;
		public INFogFeederLocator(Color fogColor, float fogStart, float fogEnd) {
			this.fogColor = fogColor;
			this.fogStart = fogStart;
			this.fogEnd = fogEnd;
		}
        public string getFeederName() {
            return "fog";
        }
        public void locateFeederData(string entityId, BCPropertyScript lodScript, 
                out bool changesInBatch, out BCEffectFeeder feeder, out string feederType, 
                out List<INFeederUpdater<D>> updaters) {
				changesInBatch = false;

				var fog = new BCFog();
				fog.fogColor = fogColor;
				fog.fogStart = fogStart;
				fog.fogRange = fogEnd;
				feeder = fog;

				feederType = "updateable";

				// One updater per fog instance, so every located fog follows its own part's
				// camera.
				updaters = new List<INFeederUpdater<D>>();
				updaters.Add(new INFogFeederUpdater<D>(fog));
        }
	}
}
