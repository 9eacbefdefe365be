/*
 * Lets each builder append the concrete effects for a script group to a shared list, using the
 * condition for shared resources.
 */
using System.Collections.Generic;
using SyveVel.Script;
using SyveVel.Effects.Composer;

namespace Insulin.Scene.Conditions.EffectBuilding {
	public interface INEffectBuilder<D> {
		void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition);
	}
}
