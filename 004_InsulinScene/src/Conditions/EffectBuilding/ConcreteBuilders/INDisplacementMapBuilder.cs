/*
 * For group 0 only, loads two displacement textures through the engine's content loader. It builds
 * a BCDisplacementWavesFeeder from script values: samplers, height scales, texture scale, map size
 * and two scroll directions. It then adds an effect using the feeder's function named by
 * "waves-effect-function". The locator attached takes no arguments; it rebuilds an equivalent
 * feeder from the script it is later handed. Any key change here must be matched in
 * INDisplacementMapFeederLocator.
 */
using SyveVel.Effects;
using SyveVel.Dynamic.Waves;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using System.Collections.Generic;
using Insulin.Scene.Conditions;

namespace Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders {
    public class INDisplacementMapBuilder<D> : INEffectBuilder<D> {

        public const string NAME = "displacementMap";

        public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
            if (group == 0)  {

                // Both asset names come from the script; a missing key or asset fails here before
                // any effect is added.
                var displacementMap0 = INEngine.instance.content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(script.getString("wave-0-displacement-map"));
                var displacementMap1 = INEngine.instance.content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(script.getString("wave-1-displacement-map"));

                BCDisplacementWavesFeeder waveFeeder = new BCDisplacementWavesFeeder(
                    displacementMap0, 
                    displacementMap1, 
                    new BCSampler(script.getString("wave-0-displacement-sampler")), 
                    new BCSampler(script.getString("wave-1-displacement-sampler")), 
                    script.getVector2("height-scales"), 
                    script.getFloat("texture-scale"), 
                    script.getFloat("map-size"), 
                    script.getVector2("displacement-direction-0"), 
                    script.getVector2("displacement-direction-1")
                );
                // Not a constructor argument, so it is assigned separately after construction.
                waveFeeder.normalDecimator = script.getFloat("waves-normal-decimator");

                // This feeder only provides the function; it is not passed to the locator.
                concreteEffects.Add(new INConcreteEffect<D>(waveFeeder.getFunction(script.getString("waves-effect-function")), new INDisplacementMapFeederLocator<D>())); 
            }
        }
    }
}
