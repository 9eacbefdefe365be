/*
 * For group 801 adds one fog effect whose function comes from a BCFog and whose locator carries
 * fog color, start and range read from the constructor's script.
 */
using System.Collections.Generic;
using SyveVel.Environment;
using SyveVel.Script;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INFogBuilder<D> : INEffectBuilder<D> {
		public const string FOG = "fog";

		private BCPropertyScript script;
		public INFogBuilder(BCPropertyScript script) {
			this.script = script;
		}

		public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
			if (group == 801) {
				var fog = new BCFog();

				// This BCFog only supplies the function; the locator builds its own fog on each
				// lookup.
				var fogFunction = fog.getFunction("Environment.Fog");
				var locator = new INFogFeederLocator<D>(this.script.getColor("fog-color"), 
							this.script.getFloat("fog-start"), this.script.getFloat("fog-range"));
				concreteEffects.Add(new INConcreteEffect<D>(fogFunction, locator));
			}
		}
	}
}
