/*
 * Implements an effect builder for the neutral condition whose addConcreteEffects does nothing, so
 * for any script, group or condition the effect list stays exactly as passed in.
 */
using System.Collections.Generic;

using SyveVel.Script;
using SyveVel.Environment.Mesh;
using Insulin.Scene.Conditions.ModelRegistrator;
using Insulin.Scene.Conditions.EffectBuilding;

namespace Insulin.Scene.Conditions.ConcreteConditions.Neutral
{
    public class INNeutralEffectBuilder<D> : INEffectBuilder<D>
    {

        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects,
            INDisplayCondition<D> condition)
        {
        }
    }
}
