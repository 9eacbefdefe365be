/*
 * Wires a scrolling normal-map effect into effect building. For group 105 the builder makes a
 * texture-less scroll only to fetch the shader function, and pairs it with a locator that holds
 * the same two samplers. The locator later builds the per-entity scroll from script keys, loading
 * both wave textures through the engine content manager. It hands back one updater that advances
 * that scroll on each update.
 */
using System.Collections.Generic;
using SyveVel.Environment.Light.NormalMap;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using Insulin.Scene.Object;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INNormalMapMapScrollFeederUpdater<D> : INFeederUpdater<D> {
		private BCNormMapScroll normalMapScroll;
		
		public INNormalMapMapScrollFeederUpdater(BCNormMapScroll normalMapScroll) {
			this.normalMapScroll = normalMapScroll;
		}
		public bool update(GameTime time, INScenePart<D> part) {
			this.normalMapScroll.update(time);
			return true;
		}
		public void reset() { }
		public string getType() {
			return "updateable";
		}
	}
	public class INNormalMapScrollFeederLocator<D> : INFeederLocator<D> {
		private BCSampler wave0Sampler;
		private BCSampler wave1Sampler;

		public INNormalMapScrollFeederLocator(BCSampler wave0Sampler, BCSampler wave1Sampler) {
			this.wave0Sampler = wave0Sampler;
			this.wave1Sampler = wave1Sampler;
		}
		public string getFeederName() {
			return "normalMapScroll";
		}

		public void locateFeederData(string entityId, BCPropertyScript script, out bool changesInBatch, out SyveVel.Effects.BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters) {
			changesInBatch = false;

			// Texture asset names, per-wave scales, velocities and the inverse attenuation all
			// come from the entity script, so each entity can scroll differently while sharing the
			// builder's samplers.
			Texture2D wave0Tex = INEngine.instance.content.Load<Texture2D>(script.getString("normal-map-wave-0"));
			Texture2D wave1Tex = INEngine.instance.content.Load<Texture2D>(script.getString("normal-map-wave-1"));

			BCNormMapScroll normalMapScroll = new BCNormMapScroll(wave0Tex, wave0Sampler, script.getVector2("normal-map-wave-0-scale"), wave1Tex, wave1Sampler, script.getVector2("normal-map-wave-1-scale"));
			normalMapScroll.scroll0Velocity = script.getVector2("normal-map-wave-0-velocity");
			normalMapScroll.scroll1Velocity = script.getVector2("normal-map-wave-1-velocity");
			normalMapScroll.inverseNormalAttenuation = script.getFloat("normal-map-inverse-attenuation");

			feeder = normalMapScroll;
			feederType = "updateable";
			updaters = new List<INFeederUpdater<D>>();
			updaters.Add(new INNormalMapMapScrollFeederUpdater<D>(normalMapScroll));
		}
	}
	public class INNormalMapScrollBuilder<D> : INEffectBuilder<D> {
		public const string NAME = "normalMapScroll";
		
		public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
			// Only group 105 adds an effect; any other group leaves the list unchanged.
			if(group == 105) {
				BCSampler wave0Sampler = new BCSampler(script.getString("normal-map-wave-0-sampler"));
				BCSampler wave1Sampler = new BCSampler(script.getString("normal-map-wave-1-sampler"));
				// Null textures and unit scales are used because this instance serves only to look
				// up the Actuator.NormalMapScroll function.
				BCNormMapScroll normalMapScroll = new BCNormMapScroll(null, wave0Sampler, Vector2.One, null, wave1Sampler, Vector2.One);

				concreteEffects.Add(new INConcreteEffect<D>(normalMapScroll.getFunction("Actuator.NormalMapScroll"), new INNormalMapScrollFeederLocator<D>(wave0Sampler, wave1Sampler)));
			}
		}
	}
}
