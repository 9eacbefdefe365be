/*
 * Gives each entity its own timed texture feeder, using the same tex and tex1 sampler keys the
 * builder reads but taken from the LOD script, plus one updater that feeds it the frame time.
 */
using System.Collections.Generic;
using SyveVel.Effects;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using Microsoft.Xna.Framework.Graphics;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INTextureScrollFeederLocator<D> : INFeederLocator<D> {
		public string getFeederName() {
			return "TextureScroll";
		}

		public void locateFeederData(string entityId, BCPropertyScript lodScript, out bool changesInBatch, out SyveVel.Effects.BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters) {
			// A new feeder on each call keeps each entity's timing in its own object.
			BCTimedTextureFeeder timedTextureFeeder = new BCTimedTextureFeeder();
			timedTextureFeeder.addSampler("tex", new BCSampler(lodScript.getString("texture-sampler")));
			timedTextureFeeder.addSampler("tex1", new BCSampler(lodScript.getString("texture-1-sampler")));

			changesInBatch = false;
			feeder = timedTextureFeeder;
			feederType = "updateable";
			updaters = new List<INFeederUpdater<D>>();
			updaters.Add(new INTextureScrollFeederUpdater<D>(timedTextureFeeder));
		}
	}
}
