/*
 * Adds instanced skinning for group 0. The builder reads the instance count, gets the named
 * function from a temporary skinned-mesh feeder, and registers a locator. For each entity the
 * locator makes a new feeder of that size plus one updater. On each update the updater passes the
 * part's animation set and controller features and the current game time to that feeder, and reset
 * clears it.
 */
using System.Collections.Generic;
using SyveVel.Script;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Environment.Light;
using Insulin.Scene.Object;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Common;
using SyveVel.Environment.Animation;
using SyveVel.Dynamic.Skinned;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INInstancedSkinningUpdater<D> : INFeederUpdater<D>
    {
        private BCInstancedSkinnedMeshTextureFeeder updater;
        public INInstancedSkinningUpdater(BCInstancedSkinnedMeshTextureFeeder updater) {
            this.updater = updater;
        }

        public bool update(GameTime time, INScenePart<D> part) {
            // The features are cast directly; a feature of another type throws
            // InvalidCastException.
            updater.setAnimationSet((BCAnimationSetBase)part.getFeature("animation.set"));
            // Adds one controller for every update call, which gives one per drawn instance until
            // reset.
            updater.addController((BCAnimationController)part.getFeature("animation.controller"));
            updater.gameTime = time;
            return true;
        }

        public string getType() {
            return "instanced";
        }

        public void reset() {
            updater.reset();
        }
    }

    public class INInstancedSkinningLocator<D> : INFeederLocator<D>
    {
        private int instanceCount;
        public INInstancedSkinningLocator(int instanceCount) {
            this.instanceCount = instanceCount;
        }

        public string getFeederName() {
            return INInstancedSkinningBuilder<D>.NAME;
        }

        public void locateFeederData(string entityId, BCPropertyScript lodScript, out bool changesInBatch,
            out BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters) {
            changesInBatch = false;
           
            BCInstancedSkinnedMeshTextureFeeder cFeeder = new BCInstancedSkinnedMeshTextureFeeder(instanceCount);
            feeder = cFeeder;
            feederType = "instanced";
            updaters = new List<INFeederUpdater<D>>();
            updaters.Add(new INInstancedSkinningUpdater<D>(cFeeder));
        }
    }
    
    public class INInstancedSkinningBuilder<D> : INEffectBuilder<D>
    {
        public const string NAME = "InstancedSkinning";
        
        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
            // Only group 0 adds an effect.
            if (group == 0) {
                int instanceCount = script.getInt("instance-count");
                // This feeder only resolves the function; each entity's feeder comes from the
                // locator.
                BCInstancedSkinnedMeshTextureFeeder localFeeder =
                    new BCInstancedSkinnedMeshTextureFeeder(instanceCount);

                BCFunction function = localFeeder.getFunction(script.getString("instanced-skinning-function"));

                concreteEffects.Add(new INConcreteEffect<D>(function,
                    new INInstancedSkinningLocator<D>(instanceCount)));
            }
        }
    }
}
