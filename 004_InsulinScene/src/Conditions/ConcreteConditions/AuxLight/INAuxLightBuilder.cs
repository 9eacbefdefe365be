/*
 * Turns the aux-light settings of a script into concrete effects, but only for group 501. Without
 * the aux-light-instanced-function key it pairs a fixed light factory with a locator that holds a
 * fixed updater factory. With the key it uses the instanced light factory and first adds an
 * instanced effect, located by an INInstancedLightFeederLocator built with instance-count. In both
 * cases it then adds the light-point effect, whose locator is handed the chosen light factory.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Light;
using SyveVel.Environment;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Script;
using Insulin.Scene.Conditions.EffectBuilding;
using Insulin.Scene.Conditions.ConcreteConditions.AuxLight.Locators;

namespace Insulin.Scene.Conditions.ConcreteConditions.AuxLight {
	public class INAuxLightBuilder<D> : INEffectBuilder<D> {
		public const string AUX_LIGHT = "auxLight";
        /// <summary>
        /// Script passed to the light factories; the keys read in addConcreteEffects come from the
        /// per-call script instead.
        /// </summary>
        private BCPropertyScript conditionScript;

        public INAuxLightBuilder(BCPropertyScript conditionScript) {
            this.conditionScript = conditionScript;
        }

		public void addConcreteEffects(BCPropertyScript script, int group, List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
			// Any other group returns without touching the list.
			if (group == 501) {
                string lightsType = script.getString("aux-light-effect-type");

                INLightFactory lightFactory = null;
                //test if instanced feeder is configured
                INAuxLightFeederLocator<D> locator = new INAuxLightFeederLocator<D>();
                if (!script.hasKey("aux-light-instanced-function")) {
                    lightFactory = new INFixedLightFactory(conditionScript);
                    var fixedUpdaterFactory = new INFixedAuxLightFeederUpdaterFactory<D>();
                    locator.addUpdaterFactory(fixedUpdaterFactory);
                } else {
                    lightFactory = new INInstancedLighFactory(conditionScript);

                    var instancedFeederLocator = new INInstancedLightFeederLocator<D>(script.getInt("instance-count"));
                    bool changesInBatch;
                    BCEffectFeeder unusedFeeder;
                    string unusedType;
                    List<INFeederUpdater<D>> unusedList;
                    // Called once while building, to get the feeder whose function the instanced
                    // effect uses; the other out values are not read afterwards.
                    instancedFeederLocator.locateFeederData(script.getString("entity-id"), script,
                            out changesInBatch, out unusedFeeder, out unusedType, out unusedList);

                    var concreteEffect = new INConcreteEffect<D>(unusedFeeder.getFunction(script.getString("aux-light-instanced-function")), 
                                        instancedFeederLocator);

                    concreteEffects.Add(concreteEffect);
                }
                                
                BCFunction lightPoint;
				// Any type other than exactly pixel (case-sensitive) uses the vertex function; a
				// null type would throw on this call.
				if (lightsType.Equals("pixel")) {
                    lightPoint = lightFactory.createLightFeeder(script).getFunction(script.getString("lights-pixel-point-function"));
				} else {
                    lightPoint = lightFactory.createLightFeeder(script).getFunction(script.getString("lights-vertex-point-function"));
				}

                locator.setLightFactory(lightFactory);
                concreteEffects.Add(new INConcreteEffect<D>(lightPoint, locator));
			}
		}
	}
}
