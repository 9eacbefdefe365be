/*
 * For group 211 adds one effect. Its function is the one named by shadow-map-function on the
 * condition's shadow manager, and its locator is an INShadowMapLocator wrapping that same manager.
 */
using System.Collections.Generic;
using SyveVel.Script;
using Insulin.Scene.Conditions;
using Insulin.Scene.Conditions.EffectBuilding;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
	public class INShadowMapBuilder<D> : INEffectBuilder<D> {
		public const string SHADOW_MAP = "shadowMap";

		public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
			if (group == 211) {
				var shadow = condition.getShadowManager();

				var concreteEffect = new INConcreteEffect<D>(shadow.getFunction(script.getString("shadow-map-function")), 
							new INShadowMapLocator<D>(shadow));
				concreteEffects.Add(concreteEffect);
			}
		}
	}
}
