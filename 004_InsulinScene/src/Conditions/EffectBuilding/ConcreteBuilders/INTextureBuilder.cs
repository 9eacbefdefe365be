/*
 * In group 600, adds one texture effect. It creates a sampler from the script's "texture-sampler"
 * entry, registers it as "tex" on a texture feeder to get the "Shader.Texture.Texture" function,
 * and attaches a locator that later builds feeders around the same sampler.
 */
using System.Collections.Generic;

using SyveVel.Script;
using SyveVel.Environment.Texture.Feeder;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders
{
    public class INTextureBuilder<D> : INEffectBuilder<D>
    {
        public const string TEXTURE = "Texture";

        private BCPropertyScript script;

        public INTextureBuilder(BCPropertyScript script)
        {
            this.script = script;
        }

        public void addConcreteEffects(BCPropertyScript script, int group,
            List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition)
        {
            // Other groups add nothing.
            if (600 == group)
            {
                INConcreteEffect<D> concreteEffect = new INConcreteEffect<D>();

                // The script here is the method's parameter, which hides the field stored by the
                // constructor.
                BCSampler tex = new BCSampler(script.getString("texture-sampler"));

                BCTextureFeeder feeder = new BCTextureFeeder();

                feeder.addSampler("tex", tex);

                concreteEffect.function = feeder.getFunction(
                    "Shader.Texture.Texture");
                // The locator gets the same sampler, so the feeders it makes at draw time bind the
                // sampler the function was resolved with.
                concreteEffect.feederLocator = new INTextureFeederLocator<D>(tex);

                concreteEffects.Add(concreteEffect);
             }
        }
    }
}
