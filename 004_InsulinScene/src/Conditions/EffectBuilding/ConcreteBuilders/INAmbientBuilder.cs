/*
 * Supplies the ambient light effect to display conditions. For group 103 only, the builder uses a
 * template BCAmbientLight to get its "Shader.Light.Ambient" function and pairs that function with
 * a locator holding the same two colors; any other group adds nothing. The locator then hands out
 * an ambient light with those colors, the "updateable" feeder type, an empty updater list and no
 * in-batch changes.
 */
namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    using SyveVel.Effects;
    using SyveVel.Effects.Composer;
    using SyveVel.Environment;
    using SyveVel.Environment.Light;
    using SyveVel.Script;
    using Insulin.Scene.Conditions.EffectBuilding;
    using Microsoft.Xna.Framework.Graphics;
    using System.Collections.Generic;

    public class INAmbientFeederLocator<D> : INFeederLocator<D>
    {
        Color ambientBase;
        Color ambientMultiplier;

        public INAmbientFeederLocator(Color ambientBase, Color ambientMultiplier)
        {
            this.ambientBase = ambientBase;
            this.ambientMultiplier = ambientMultiplier;
        }

        public string getFeederName()
        {
            return "ambient";
        }

        public void locateFeederData(string entityId, BCPropertyScript lodScript, out bool changesInBatch, out BCEffectFeeder feeder, out string feederType, out List<INFeederUpdater<D>> updaters)
        {
            changesInBatch = false;
            // A new feeder is created on every call, so entities never share one light instance
            // through this locator.
            feeder = new BCAmbientLight() { ambientBase = ambientBase, ambientMultiplier = ambientMultiplier };
            feederType = "updateable"; 
            updaters = new List<INFeederUpdater<D>>();
        }
    }

    public class INAmbientBuilder<D> : INEffectBuilder<D>
    {
        public const string NAME = "ambient";

        Color ambientBase;
        Color ambientMultiplier;

        public INAmbientBuilder(Color ambientBase, Color ambientMultiplier)
        {
            this.ambientBase = ambientBase;
            this.ambientMultiplier = ambientMultiplier;
        }

        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            if (group == 103)
            {
                // This light is used only to look up the shader function; the feeder used later
                // comes from the locator.
                BCAmbientLight light = new BCAmbientLight() { ambientBase = ambientBase, ambientMultiplier = ambientMultiplier };
                BCFunction fun = light.getFunction("Shader.Light.Ambient");
                concreteEffects.Add(new INConcreteEffect<D>(fun, new INAmbientFeederLocator<D>(ambientBase, ambientMultiplier)));
            }
        }
    }
}
