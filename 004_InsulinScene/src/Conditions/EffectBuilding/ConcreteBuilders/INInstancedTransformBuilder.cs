/*
 * For the DEFORMATION group only, reads an instance count and a function name from the script and
 * adds one effect. The effect pairs that function with an instanced-transform locator that is
 * built with the same count. The locator later creates a new feeder for each entity, so the count
 * used here decides how many transforms that feeder is made for. Every other group,
 * DEFORMATION_SINGLE included, adds nothing.
 */
using System.Collections.Generic;
using SyveVel.Effects;
using SyveVel.Script;
using SyveVel.Environment.Light.NormalMap;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Environment.Texture;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Effects.Composer;
using SyveVel.Dynamic;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    /// <summary>
    /// Builds an instanced transformation.
    /// </summary>
    public class INInstancedTransformBuilder<D> : INEffectBuilder<D>
    {
        /// <summary>
        /// The instancied transformation name.
        /// </summary>
        public const string NAME = "InstancedTransform";

        /// <summary>
        /// Causes effects to be build.
        /// </summary>
        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            if (group == INEffectGroups.DEFORMATION)
            {
                int instanceCount = script.getInt("instance-count");

                // This feeder exists only to resolve the function named by
                // "instanced-transform-function". It and the locator both receive instanceCount,
                // so the two are built with the same value.
                BCInstancedTransformFeeder instTransFeeder = new BCInstancedTransformFeeder(instanceCount);
                BCFunction function = instTransFeeder.getFunction(script.getString("instanced-transform-function"));
                concreteEffects.Add(new INConcreteEffect<D>(function, new INInstancedTransformLocator<D>(instanceCount)));
            }
        }

    }

}
