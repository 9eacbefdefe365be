/*
 * Each update appends a part's transform to an instanced transform feeder, never asks for
 * repositioning, and clears the feeder on reset.
 */
using SyveVel.Dynamic;

using Microsoft.Xna.Framework;

using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.FeederUpdaters
{
    public class INInstancedTransformFeederUpdater<D> : INFeederUpdater<D>
    {
        private BCInstancedTransformFeeder instancedFeeder;
        private INScenePart<D> part;

        public INInstancedTransformFeederUpdater(INScenePart<D> part,
                                                 BCInstancedTransformFeeder instancedFeeder)
        {
            this.part = part;
            this.instancedFeeder = instancedFeeder;
        }

        public bool update(GameTime time, INScenePart<D> part)
        {
            // The transform comes from the part passed to update, which hides the field stored by
            // the constructor.
            instancedFeeder.addTransform(part.getTransform());

            return false;
        }

        public string getType()
        {
            return INFeederUpdaterTypes.INSTANCED;
        }

        public void reset()
        {
            instancedFeeder.reset();
        }
    }
}
