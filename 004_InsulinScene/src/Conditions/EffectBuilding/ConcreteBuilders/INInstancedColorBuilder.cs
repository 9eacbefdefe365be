/*
 * Adds one instanced per-instance color stage to an effect's concrete effects, only for group 0.
 * The color set's function is looked up by the scripted name and paired with a locator that builds
 * color sets of the same instance count for each entity.
 */
using System.Collections.Generic;
using SyveVel.Script;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INInstancedColorBuilder<D> : INEffectBuilder<D>
    {
        public const string NAME = "InstancedColor";

        public void addConcreteEffects(SyveVel.Script.BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            // Other group numbers leave the list unchanged.
            if (group == 0)
            {
                int instCount = script.getInt("instance-count");
                BCInstancedColorSet colorSet = new BCInstancedColorSet(instCount);
                BCFunction colorFunc = ((BCEffectFeeder)colorSet).getFunction(script.getString("instanced-color-function"));
                concreteEffects.Add(new INConcreteEffect<D>(colorFunc, new INInstancedColorLocator<D>(instCount)));
            }
        }
    }
}
