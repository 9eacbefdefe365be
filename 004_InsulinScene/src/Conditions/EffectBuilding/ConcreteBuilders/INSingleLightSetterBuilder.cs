/*
 * Adds a single-light shadow parameter setter for group 221, choosing the shader function by the
 * script's shadow-param-single-light-setter-function key. Its locator gives each entity a fresh
 * setter and no updaters.
 */
using System.Collections.Generic;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Script;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INSingleLightSetterLocator<D> : INFeederLocator<D> {
		public string getFeederName() {
			return "SingleLightSetter";
		}

		public void locateFeederData(string entityId, BCPropertyScript lodScript, out bool changesInBatch, out SyveVel.Effects.BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters) {
			changesInBatch = false;
			
			// A new setter is built on each call with the same argument as the builder's, so
			// entities share no setter instance.
			feeder = new BCSingleLightParameterSetter("m");
			feederType = "updateable";
			updaters = new List<INFeederUpdater<D>>();
		}
	}
	public class INSingleLightSetterBuilder<D> : INEffectBuilder<D> {
		public const string NAME = "SingleLightSetter";

		public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
			if(group == 221) {
				INConcreteEffect<D> ret = new INConcreteEffect<D>(new BCSingleLightParameterSetter("m").getFunction(script.getString("shadow-param-single-light-setter-function")), new INSingleLightSetterLocator<D>());

				concreteEffects.Add(ret);
			}
		}
	}
}
