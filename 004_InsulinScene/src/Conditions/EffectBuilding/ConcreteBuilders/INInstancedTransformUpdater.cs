using SyveVel.Dynamic;
using Insulin.Scene.Conditions;
using Microsoft.Xna.Framework;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    /// <summary>
    /// Updates an instanced transformation.
    /// </summary>
    public class INInstancedTransformUpdater<D> : INFeederUpdater<D>
    {
        private BCInstancedTransformFeeder updater;

        /// <summary>
        /// Initialization constructor.
        /// </summary>
        public INInstancedTransformUpdater(BCInstancedTransformFeeder updater)
        {
            this.updater = updater;
        }

        /// <summary>
        /// The update method. It is called before the model is flushed. The
        /// part's transformation is added to the instanced feeder.
        /// </summary>
        public bool update(GameTime time, INScenePart<D> part)
        {
            // Adds one transform per updated part. reset must clear the feeder between flushes, or
            // transforms build up past its instance count.
            updater.addTransform(part.getTransform());
            return true;
        }

        public string getType()
        {
            // Must match the feederType "instanced" that INInstancedTransformLocator reports.
            return "instanced";
        }

        public void reset()
        {
            updater.reset();
        }
    }
}
