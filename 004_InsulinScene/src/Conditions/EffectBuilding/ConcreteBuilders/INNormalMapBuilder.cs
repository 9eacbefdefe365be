/*
 * For the NORMAL_MAP_PREPARATION_SINGLE group only, adds one effect. Its function is looked up on
 * a normal-map feeder that has no texture, and its locator builds a normal-map feeder for each
 * entity with the same sampler. The sampler is read from the script's "normal-map-sampler" entry.
 * Every other group adds nothing, NORMAL_MAP_PREPARATION included.
 */
using System.Collections.Generic;
using SyveVel.Effects;
using SyveVel.Script;
using SyveVel.Environment.Light.NormalMap;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Environment.Texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INNormalMapBuilder<D> : INEffectBuilder<D>
    {
        /// <summary>
        /// The normal map name.
        /// </summary>
        public const string NORMAL_MAP = "NormalMap";


        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            // Normal map.
            if (group == INEffectGroups.NORMAL_MAP_PREPARATION_SINGLE)
            {
                INConcreteEffect<D> concreteEffect = new INConcreteEffect<D>();
                BCSampler sampler = new BCSampler(script.getString("normal-map-sampler"));

                // A null texture and a scale of Vector2.One are enough here, because this instance
                // only resolves "Actuator.NormalMap" to a function.
                BCNormMap normMap = new BCNormMap(null, Vector2.One, sampler);
                concreteEffect.function = normMap.getFunction("Actuator.NormalMap");
                concreteEffect.feederLocator = new INNormalMapFeederLocator<D>(sampler);
                concreteEffects.Add(concreteEffect);
            }

        }

    }
}
