/*
 * An effect builder that adds no concrete effects, so a mixer offered it finds nothing for any
 * group.
 */
using SyveVel.Script;
using System.Collections.Generic;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INEmptyBuilder<D> : INEffectBuilder<D>
    {
        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
        }
    }
}
