/*
 * Supplies a point-light projection-coordinates generator with data for one scene part's lights.
 * On the first update, the light names in the mesh part's "lights" property are resolved against
 * the point-light condition, and slots with no name get the default light. On each update after
 * that, the projection matrix, shadow-map coordinates and light data of each light are copied into
 * parallel arrays and handed to the generator.
 */
using System;
using Microsoft.Xna.Framework;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight;
using SyveVel.Environment.Light;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Environment.Mesh;
using Insulin.Scene.Object;

namespace Insulin.Scene.Conditions.ConcreteConditions.PointLight.Builders
{
    public class INStaticPointShadowCoordsFeederUpdater<D> : INFeederUpdater<D>
    {
        /// <summary>
        /// These four arrays are parallel, indexed by light slot, and all sized to
        /// simultaneousLightsObject.
        /// </summary>
        INPointLight<D>[] lights;
        Matrix[] lightProjections;
        Vector4[] lightTexCoords;
        BCBasicLight[] lightsData;

        BCProjectionCoordsGenerator_Point projectionCoordsGenerator;
        INPointLightCondition<D> condition;

        public INStaticPointShadowCoordsFeederUpdater(int simultaneousLightsObject,
            BCProjectionCoordsGenerator_Point projectionCoordsGenerator, INPointLightCondition<D> condition)
        {
            lights = new INPointLight<D>[simultaneousLightsObject];
            lightProjections = new Matrix[simultaneousLightsObject];
            lightTexCoords = new Vector4[simultaneousLightsObject];
            lightsData = new BCBasicLight[simultaneousLightsObject];
            this.projectionCoordsGenerator = projectionCoordsGenerator;
            this.condition = condition;
        }

        /// <summary>
        /// Always returns true, including when a light could not be resolved and the generator is
        /// left untouched.
        /// </summary>
        public bool update(GameTime time, INScenePart<D> part)
        {
            // Lights are resolved on the first update; if any light is null, lights[0]
            // is left null and they are resolved again.
            if (lights[0] == null)
            {
                // The part's "default-mesh-part" feature must be a BCMeshPart, and its "lights"
                // property is a comma-separated list of names.
                string[] lightNames = ((BCMeshPart)part.getFeature("default-mesh-part")).getProperty("lights").Split(',');
                // A first entry of "NONE" means no named lights, so every slot falls through to
                // the default light.
                if (lightNames[0].Equals("NONE")) lightNames = new string[0];

                // j counts the slots down while i indexes them. For example, with 3 slots and
                // "a,b", the lights become [a, b, default], and any names beyond the slot count
                // are ignored.
                for (int i = 0, j = lights.Length; j > 0; j--)
                {
                    if (i < lightNames.Length) lights[i] = condition.getLight(lightNames[i]);
                    else lights[i] = condition.getDefaultLight();
                    i++;
                }
            }

            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i] == null) { lights[0] = null; return true; }
                lightProjections[i] = lights[i].getLightProjection();
                lightTexCoords[i] = lights[i].getShadowMapCoords();
                lightsData[i] = lights[i].getLightData();
            }

            // The same array instances are refilled and passed on every update.
            projectionCoordsGenerator.setPotentialLights(lightProjections, lightTexCoords, lightsData);

            return true;
        }

        public string getType()
        {
            return "updateable";
        }

        public void reset()
        {
        }
    }
}
