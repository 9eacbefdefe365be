/*
 * Supplies instanced effects that give each instance a fixed number of light slots. For group 201
 * the builder takes the smaller of the script's and the condition's light limit, gets a shader
 * function from a setter, and adds a locator. For each entity the locator makes its own setter and
 * an updater over it. On every update the updater collects the part's lights, trims or pads them
 * to the slot count, copies each light's projection, shadow-map coordinates and data into arrays,
 * and adds them to the setter as one instance.
 */
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Light;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Script;
using Insulin.Scene.Conditions.EffectBuilding;
using Insulin.Scene.Object;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Insulin.Scene.Conditions.ConcreteConditions.PointLight.Builders
{
    public class INInstancedMultiLightSetterUpdater<D> : INFeederUpdater<D>
    {
        /// <summary>
        /// Slot count per instance; it sizes every array used below.
        /// </summary>
        private int simultaneousLightsObject;

        private BCInstancedProjectionLightSetter lightSetter;

        private INPointLightCondition<D> condition;

        /// <summary>
        /// Scratch arrays reused by every part that has no light cache, so each update overwrites
        /// the previous contents.
        /// </summary>
        private Matrix[] potentialProjections;
        private Vector4[] potentialTexCoords;
        private BCBasicLight[] potentialLightData;

        public INInstancedMultiLightSetterUpdater(BCInstancedProjectionLightSetter lightSetter,
                int simultaneousLightsObject, INPointLightCondition<D> condition) {

            this.lightSetter = lightSetter;
            this.simultaneousLightsObject = simultaneousLightsObject;
            this.condition = condition;

            this.potentialProjections = new Matrix[simultaneousLightsObject];
            this.potentialTexCoords = new Vector4[simultaneousLightsObject];
            this.potentialLightData = new BCBasicLight[simultaneousLightsObject];
        }

        public bool update(GameTime time, INScenePart<D> part) {

            Matrix[] projections;
            Vector4[] textureCoords;
            BCBasicLight[] lightData;

            if (part.usesLightCache()) {
                part.getLightCacheData(out projections, out textureCoords, out lightData);
                // A cached part gets its arrays allocated on first use and stored back, so later
                // frames reuse them.
                if (lightData == null) {
                    projections = new Matrix[this.simultaneousLightsObject];
                    textureCoords = new Vector4[this.simultaneousLightsObject];
                    lightData = new BCBasicLight[this.simultaneousLightsObject];
                    part.setLightCacheData(projections, textureCoords, lightData);
                }
            }else {
                projections = this.potentialProjections;
                textureCoords = this.potentialTexCoords;
                lightData = this.potentialLightData;
            }
            
            if (part.calculateLightsThisFrame()) {
                INPointLightHelper<D>.findLights(part, part.intersectingLights);
                // Forces the list to exactly the slot count: with 4 slots, 6 found lights lose the
                // last two, and 1 found light gets three default lights from the condition. When
                // lights are not recalculated, the list from an earlier frame is used as it
                // stands.
                while(part.intersectingLights.Count() > this.simultaneousLightsObject) {
                    part.intersectingLights.Remove(part.intersectingLights.Last());
                }
                while(part.intersectingLights.Count() < this.simultaneousLightsObject) {
                    part.intersectingLights.AddLast(this.condition.getDefaultLight());
                }
            }

            var step = part.intersectingLights.First();
            int i = 0;
            // Slot i takes the i-th light in list order; this stays within the arrays because the
            // list was trimmed to the slot count.
            while(step != null) {
                projections[i] = step.Value.getLightProjection();
                textureCoords[i] = step.Value.getShadowMapCoords();
                lightData[i] = step.Value.getLightData();
                i++;
                step = step.Next;
            }

            this.lightSetter.addInstance(projections, textureCoords, lightData);

            // Returns true on every call.
            return true;
        }

        public string getType() {
            return "instanced";
        }

        public void reset() {
            this.lightSetter.reset();
        }
    }

    public class INInstancedMultiLightSetterLocator<D> : INFeederLocator<D>
    {
        private int instanceCount;
        private int simultaneousLightsObject;
        private INPointLightCondition<D> condition;

        public INInstancedMultiLightSetterLocator(int instanceCount, int simultaneousLightsObject,
            INPointLightCondition<D> condition) {

            this.instanceCount = instanceCount;
            this.simultaneousLightsObject = simultaneousLightsObject;
            this.condition = condition;
        }

        public string getFeederName() {
            return INInstancedMultiLightSetterBuilder<D>.NAME;
        }

        public void locateFeederData(
            string entityId, 
            BCPropertyScript lodScript, 
            out bool changesInBatch,
            out BCEffectFeeder feeder,
            out string feederType,
            out List<INFeederUpdater<D>> updaters
        )
        {
            changesInBatch = false;
            
            // Each located entity gets a new setter with the builder's instance count and slot
            // count.
            var cFeeder = new BCInstancedProjectionLightSetter(
                this.instanceCount, this.simultaneousLightsObject, false, false);
            feeder = cFeeder;
            feederType = "instanced";

            updaters = new List<INFeederUpdater<D>>();
            updaters.Add(
                new INInstancedMultiLightSetterUpdater<D>(
                    cFeeder, this.simultaneousLightsObject, this.condition));
        }
    }

    public class INInstancedMultiLightSetterBuilder<D> : INEffectBuilder<D>
    {
        public const string NAME = "InstancedMultiLightSetter";

        private int simultaneousLightsObjectCondition;
        
        public INInstancedMultiLightSetterBuilder(BCPropertyScript conditionScript) {
            this.simultaneousLightsObjectCondition = conditionScript.getInt("max-simultaneous-main-lights-object");
        }

        public void addConcreteEffects(BCPropertyScript script, int group, 
            List<INConcreteEffect<D>> concreteEffects, INDisplayCondition<D> condition) {
            
            // Only group 201 adds an effect; any other group leaves the list unchanged.
            if (group == 201) {
                // either use the one on the light condition or locally defined
                int simultaneousLightsObject = System.Math.Min(
                    script.getInt("max-simultaneous-main-lights-object"),
                    this.simultaneousLightsObjectCondition
                );

                int instanceCount = script.getInt("instance-count");
                // This setter only supplies the function; the locator makes separate setters for
                // the entities.
                BCInstancedProjectionLightSetter lightSetter =
                    new BCInstancedProjectionLightSetter(instanceCount, simultaneousLightsObject, false, false);
                BCFunction function = lightSetter.getFunction(script.getString("instanced-multi-light-function"));

                INInstancedMultiLightSetterLocator<D> locator =
                    new INInstancedMultiLightSetterLocator<D>(
                        instanceCount, simultaneousLightsObject, (INPointLightCondition<D>)condition);
                concreteEffects.Add(new INConcreteEffect<D>(function, locator));
            }
        }
    }
}
