/*
 * Supplies the flat color effect. For group 101 only, the builder takes the "Shader.ColorSet"
 * function from a blank BCColorSet and pairs it with a locator holding the script's "base-color".
 * On each call the locator creates a new BCColorSet of that color, typed "updateable", with no
 * updaters.
 */
namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    using SyveVel.Effects;
    using SyveVel.Effects.Composer;
    using SyveVel.Environment;
    using SyveVel.Script;
    using Insulin.Scene.Conditions.EffectBuilding;
    using Microsoft.Xna.Framework.Graphics;
    using System.Collections.Generic;

    public class INColorFeederLocator<D> : INFeederLocator<D>
    {
        Color color;

        public INColorFeederLocator(Color color)
        {
            this.color = color;
        }

        public string getFeederName()
        {
            return "color";
        }

        public void locateFeederData(string entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;
            feeder = new BCColorSet(color);
            feederType = "updateable";
            updaters = new List<INFeederUpdater<D>>();
        }
    }

    public class INColorBuilder<D> : INEffectBuilder<D>
    {
        public const string COLOR = "color";

        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            if (group == 101)
            {
                BCColorSet color = new BCColorSet();
                BCFunction fun = color.getFunction("Shader.ColorSet");
                // The color is read from the script once, when the effect is built, not each time
                // a feeder is located.
                concreteEffects.Add(new INConcreteEffect<D>(fun, new INColorFeederLocator<D>(script.getColor("base-color"))));

            }
        }
    }
}
