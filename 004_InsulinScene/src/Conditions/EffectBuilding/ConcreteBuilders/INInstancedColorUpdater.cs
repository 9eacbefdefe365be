/*
 * Appends each updated part's color to a shared instanced color set, one color per update, and
 * clears the set on reset.
 */
using System;
using SyveVel.Environment;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INInstancedColorUpdater<D> : INFeederUpdater<D>
    {
        private BCInstancedColorSet updater;

        public INInstancedColorUpdater(BCInstancedColorSet updater)
        {
            this.updater = updater;
        }

        public bool update(Microsoft.Xna.Framework.GameTime time, Insulin.Scene.Object.INScenePart<D> part)
        {
            // The part's "color.components" feature must be a float array with at least four
            // entries, read in the order X, Y, Z, W. A missing feature or a shorter array makes
            // the cast or the indexing throw.
            float[] colorComp = (float[])part.getFeature("color.components");
            Microsoft.Xna.Framework.Vector4 color = new Microsoft.Xna.Framework.Vector4(colorComp[0], colorComp[1], colorComp[2], colorComp[3]);
            updater.addColor(color);
            return true;
        }

        public string getType() { return "instanced"; }

        public void reset() { updater.reset(); }
    }
}
