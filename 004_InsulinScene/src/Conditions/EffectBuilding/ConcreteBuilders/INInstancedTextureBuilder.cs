/*
 * Supplies per-instance texture coordinates to an instanced effect. For group 0 only, the builder
 * takes the shader function from a feeder sized by "instance-count" and pairs it with a locator.
 * The locator then makes a fresh feeder for each entity, plus one updater bound to it. Each update
 * pushes the part's four texture components into that feeder as a Vector4.
 */
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using Insulin.Scene.Object;
using System;
using System.Collections.Generic;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INInstancedTextureUpdater<D> : INFeederUpdater<D>
    {
        BCInstancedTextureFeeder updater;

        public INInstancedTextureUpdater(BCInstancedTextureFeeder updater)
        {
            this.updater = updater;
        }

        public bool update(Microsoft.Xna.Framework.GameTime time, INScenePart<D> part)
        {
            // The feature must be a float array of at least four entries; its first four become x,
            // y, z and w of the coordinate.
            float[] textureComp = (float[])part.getFeature("texture.components");
            Microsoft.Xna.Framework.Vector4 coordinate = new Microsoft.Xna.Framework.Vector4(textureComp[0], textureComp[1], textureComp[2], textureComp[3]);
            updater.addCoordinate(coordinate);
            // Always reports true after adding the coordinate.
            return true;
        }

        public String getType()
        {
            return "instanced";
        }

        public void reset()
        {
            updater.reset();
        }
    }

    public class INInstancedTextureLocator<D> : INFeederLocator<D>
    {

        int instanceCount;

        public INInstancedTextureLocator(int instanceCount)
        {
            this.instanceCount = instanceCount;
        }

        public string getFeederName()
        {
            return "InstancedTexture";
        }

        /// <summary>
        /// Each call builds a new feeder of instanceCount slots, so entities do not share one; the
        /// single updater in the list writes into that same feeder.
        /// </summary>
        public void locateFeederData(String entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;

            BCInstancedTextureFeeder result = new BCInstancedTextureFeeder(instanceCount);

            feeder = result;
            feederType = "instanced";
            updaters = new List<INFeederUpdater<D>>();
            updaters.Add(new INInstancedTextureUpdater<D>(result));
        }
    }

    public class INInstancedTextureBuilder<D> : INEffectBuilder<D>
    {
        public const string NAME = "InstancedTexture";

        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            if (group == 0)
            {
                int instanceAmmount = script.getInt("instance-count");
                // The same count is handed to the locator below, so the feeders it makes per
                // entity get this instance count too.
                BCInstancedTextureFeeder feeder = new BCInstancedTextureFeeder(instanceAmmount);

                BCFunction function = feeder.getFunction(script.getString("instanced-texture-function"));

                concreteEffects.Add(new INConcreteEffect<D>(function, new INInstancedTextureLocator<D>(instanceAmmount)));
            }
        }
    }
}
