/*
 * Each update appends the part's RGBA colour to an instanced colour set, and reset clears that
 * set. The colour array is taken once at construction from the part's "color.components" feature.
 * Later writes into that array are seen, but replacing the feature with a new array is not.
 */
using Microsoft.Xna.Framework;

using SyveVel.Environment;

using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.FeederUpdaters
{
    public class INInstancedColorFeederUpdater<D> : INFeederUpdater<D>
    {
        private BCInstancedColorSet instancedFeeder;

        /// <summary>
        /// One Vector4 is reused across calls; as a struct it is passed to addColor by value, so
        /// reusing it does not change colours already added.
        /// </summary>
        private Vector4 buffer;
        private float[] colorComponents;

        public INInstancedColorFeederUpdater(INScenePart<D> part,
            BCInstancedColorSet instancedFeeder)
        {
            this.instancedFeeder = instancedFeeder;
            // The cast throws if the feature is not a float[]. update later reads indices 0 to 3,
            // so the array needs at least four elements.
            this.colorComponents = (float[])part.getFeature("color.components");
        }

        public bool update(GameTime time, INScenePart<D> part)
        {
            // The part argument is not read; the values come from the array captured at
            // construction.
            buffer.X = colorComponents[0];
            buffer.Y = colorComponents[1];
            buffer.Z = colorComponents[2];
            buffer.W = colorComponents[3];

            instancedFeeder.addColor(buffer);

            // It never asks for repositioning, so it adds nothing to INFeederGroup's reposition
            // result.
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
