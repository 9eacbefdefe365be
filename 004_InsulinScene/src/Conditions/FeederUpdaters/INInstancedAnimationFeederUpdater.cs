/*
 * Feeds one scene part's animation into a shared instanced skinned-mesh feeder. The constructor
 * fetches the part's "animation.controller" feature once. Each update then adds that same
 * controller to the feeder and returns false, and reset clears the feeder through its own reset.
 * The "instanced" type tag sets it apart from per-part updaters.
 */
using System;
using Microsoft.Xna.Framework;
using Insulin.Scene.Object;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Animation;
using SyveVel.Script;
using SyveVel;
using SyveVel.Environment.Mesh;
using Insulin.Scene.Conditions.Model;
using SyveVel.Dynamic.Skinned;

namespace Insulin.Scene.Conditions.FeederUpdaters
{
    /// <summary>
    /// An INFeederUpdater for an BCInstancedSkinnedMeshTextureFeeder.
    /// </summary>
    public class INInstancedAnimationFeederUpdater<D> : INFeederUpdater<D>
    {
        private BCInstancedSkinnedMeshTextureFeeder instancedFeeder;
        private BCAnimationController controller;

        public INInstancedAnimationFeederUpdater(INScenePart<D> part, BCInstancedSkinnedMeshTextureFeeder instancedFeeder)
        {
            this.instancedFeeder = instancedFeeder;

            // Read once here, so replacing the part's feature later does not reach this updater.
            controller = (BCAnimationController)
                part.getFeature("animation.controller");
        }

        public bool update(GameTime time, INScenePart<D> part)
        {
            instancedFeeder.addController(controller);

            return false;
        }

        public String getType()
        {
            return "instanced";
        }

        public void reset()
        {
            instancedFeeder.reset();
        }
    }
}
