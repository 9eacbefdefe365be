/*
 * Builds a fixed set of named point lights from script settings and loaded transform files, and
 * renders their shadows each frame. drawShadows keeps only the lights that are in range and inside
 * the view frustum, sorts them nearest-first, and caps them at the light drawer's drawable count.
 * It then draws each kept light into its own slot of a shared shadow map and blurs the result.
 * Before drawing, the per-light shadow-map caches are rebuilt until every light reports success.
 * Builder lookups let effects attach light, depth-store, shadow-coordinate, shadow-map and
 * light-setter stages to this condition.
 */
using System;
using System.Collections.Generic;
using SyveVel.Environment;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Script;
using SyveVel.Util.Drawing;
using Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight.Builders;
using Insulin.Scene.Conditions.ConcreteConditions.AuxLight;
using SyveVel.Util.Obstacle;
using Insulin.Scene.Conditions.EffectBuilding;
using SyveVel.Util;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Environment.Light;
using SyveVel.Common;
using Insulin.Scene.Object;
using System.Linq;
using SyveVel.Common.Bounding;
using SyveVel.Environment.Light.Shadows.Coords;
using SyveVel.Util.Drawing.Filters;
using SyveVel.Util.Drawing.Viewports;

namespace Insulin.Scene.Conditions.ConcreteConditions.PointLight
{
    public class INPointLightCondition<D> : INDisplayCondition<D>
    {
        public const string NAME = "point-light";

        /// <summary>
        /// Squared distance from the camera to the far top-right corner of its view frustum,
        /// computed once in the constructor. drawShadows uses it as the base of each light's range
        /// test.
        /// </summary>
        private float frustumRangeSQ;

        /// <summary>
        /// The dictionary and the list hold the same light objects. Lookups by name use the
        /// dictionary, while the list's order gives each light the index passed to its cache
        /// update.
        /// </summary>
        private Dictionary<string, INPointLight<D>> lightsDictionary = new Dictionary<string,INPointLight<D>>();
        private List<INPointLight<D>> lightsList = new List<INPointLight<D>>();
        public BCLightDrawer_Point lightDrawerPoint;

        private INDepthStoreBuilder<D> depthStoreBuilder;
        private INPointShadowCoordsBuilder<D> shadowCoodsBuilder;
        private INPointLightEffectBuilder<D> lightsBuilder;
        private INMultipleLightsSetterBuilder<D> lightSetterBuilder;
        private INInstancedMultiLightSetterBuilder<D> instancedLightBuilder;

        /// <summary>
        /// Lights chosen for the current frame, nearest first. The list is cleared and refilled on
        /// every drawShadows call.
        /// </summary>
        private BCPooledLinkedList<INPointLight<D>> selectedLightsCache = new BCPooledLinkedList<INPointLight<D>>(8);

        private INPointLight<D> defaultLight;

        /// <summary>
        /// False means the per-light shadow-map caches still need rebuilding. It stays false until
        /// one pass in which every light's update succeeds.
        /// </summary>
        private bool cacheUpdated = false;

        private Color diffuse;
        private float constantAttenuation;
        private float linearAttenuation;
        private float cubicAttenuation;
        private bool specEnable;
        private Color specular;

        /// <summary>
        /// Shared by every instance of the condition with the same type argument. It is created by
        /// the first constructor that runs.
        /// </summary>
        private static BCGaussianBlurHelper gaussBlur;

        public INPointLightCondition(INScene<D> scene, string name, BCPropertyScript script)
            : base(scene, name, script)
        {
            if (INPointLightCondition<D>.gaussBlur == null)
            {
                INPointLightCondition<D>.gaussBlur = getGaussianBlur();
            }

            this.diffuse = script.getColor("light-diff");
            this.constantAttenuation = script.getFloat("light-constant-attenuation");
            this.linearAttenuation = script.getFloat("light-linear-attenuation");
            this.cubicAttenuation = script.getFloat("light-cubic-attenuation");
            this.specEnable = script.getBoolean("light-spec-enable");
            this.specular = script.getColor("light-spec-color");
            

            BCBasicLight basicLight;
            Vector3 position;
            Matrix projection;
            float maxRange;

            bool useShadowCache = script.getBoolean("use-shadow-map-cache");
            int bytesPerPixel = script.getInt("light-shadow-map-bytes-per-pixel");

            // Per-light frustum intersection data, looked up by light name and handed to each
            // light on creation.
            Dictionary<string, int[]> frustumIntersections = INEngine.instance.content.Load<Dictionary<string, int[]>>(script.getString("light-frustum-intersection-file"));
            int transformsFilesCount = script.getInt("light-transforms-files");
            for (int i = 0; i < transformsFilesCount; i++)
            {
                BCPair<string, BCObstacle>[] customValues = INEngine.instance.content.Load<BCPair<string, BCObstacle>[]>(script.getString("light-transforms-file-" + (i + 1)));
                for (int j = 0; j < customValues.Length; j++)
                {
                    // Each entry pairs a light name with an obstacle whose transform encodes the
                    // light's frame. The entry yields a projection, a position and a culling
                    // range.
                    getLightData(customValues[j].b.transform, out  projection, out  position, out maxRange);

                    basicLight = createGenericLight();
                    basicLight.range = maxRange;
                    basicLight.transform = Matrix.CreateTranslation(position);
                    basicLight.setPrefix(customValues[j].a);

                    INPointLight<D> pointLight = new INPointLight<D>(customValues[j].a, this, scene, basicLight, projection, bytesPerPixel, useShadowCache, script.getInt("shadow-map-cache-size"), script.getString("shadow-map-cache-directory"), BCGeneralUtil.getValues<int[]>(frustumIntersections, customValues[j].a));
                    // Dictionary.Add throws on a repeated name, so light names must be unique
                    // across all transform files.
                    lightsDictionary.Add(customValues[j].a, pointLight);
                    lightsList.Add(pointLight);
                }
            }

            // The default light is kept apart from lightsList, so it is never culled, sorted or
            // drawn by drawShadows.
            BCBasicLight defLight = createGenericLight();
            defLight.range = 500;
            defLight.transform = Matrix.CreateTranslation(Vector3.Zero);
            defaultLight = new INPointLight<D>("l_d", this, scene, defLight, Matrix.Identity, bytesPerPixel, useShadowCache, script.getInt("shadow-map-cache-size"), script.getString("shadow-map-cache-directory"), new int[0]);

            // The combined view-projection matrix, inverted, maps clip space back to world space.
            Matrix toSpace = scene.camera.getViewMatrix(-1L) * scene.camera.getProjectionMatrix(-1L, scene.camera.zNear, scene.camera.zFar);
            Matrix fromSpace = Matrix.Invert(toSpace);
            // Clip-space point (1,1,1) is the far top-right frustum corner. Dividing by W turns
            // the homogeneous result into a world position.
            Vector4 target = Vector4.Transform(new Vector4(1,1,1,1), fromSpace);
            target.X /= target.W;
            target.Y /= target.W;
            target.Z /= target.W;
            this.frustumRangeSQ = Vector3.DistanceSquared(scene.camera.getPosition(), new Vector3(target.X, target.Y, target.Z));

            BCTreeViewportDivider divider =
                new BCTreeViewportDivider(BCHorizontalViewportDivider.instance,
                    new BCTreeViewportDivider(BCVerticalViewportDivider.instance, null, null),
                    new BCTreeViewportDivider(BCVerticalViewportDivider.instance, null,
                        new BCTreeViewportDivider(BCHorizontalViewportDivider.instance,
                            new BCTreeViewportDivider(BCVerticalViewportDivider.instance, null, null),
                            new BCTreeViewportDivider(BCVerticalViewportDivider.instance, null, null)
                        )
                    )
                );
            // The drawer splits one shadow map of the scripted size into viewports following the
            // divider tree above, with the scripted pixel gap between them.
            lightDrawerPoint = new BCLightDrawer_Point(script.getInt("shadow-map-size"),
                divider, script.getInt("shadow-map-viewport-separation-pixels"));

            depthStoreBuilder = new INDepthStoreBuilder<D>(((BCLightDrawer)lightDrawerPoint).getDepthStoreFeeder(), "depth-store-function-point");

            this.lightsBuilder = new INPointLightEffectBuilder<D>(script, this);
            this.instancedLightBuilder = new INInstancedMultiLightSetterBuilder<D>(script);
            this.shadowCoodsBuilder = new INPointShadowCoordsBuilder<D>(script);
            this.lightSetterBuilder = new INMultipleLightsSetterBuilder<D>(script);
        }

        public static void init()
        {
            // Static setup for the point-light helper and the aux lights. release undoes only the
            // aux-light part.
            INPointLightHelper<D>.init();
            INAuxLight<D>.init();
        }

        public static void release()
        {
            INAuxLight<D>.release();
        }

        public override void syncInit()
        {
            // A zero GameTime is used because no frame has run yet at sync initialization.
            GameTime gameTime = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero);
            updateCache(gameTime);
        }

        public void setUpdateCache()
        {
            this.cacheUpdated = false;
        }

        private void updateCache(GameTime gameTime)
        {
            if (!this.cacheUpdated)
            {
                this.cacheUpdated = true;
                for (int i = 0; i < lightsList.Count; i++)
                {
                    // AND-ing each result means a single failing light leaves the flag false, so
                    // the next call retries every light, not just the failed one.
                    this.cacheUpdated &= lightsList[i].updateShadowMapCache(gameTime, i);
                }
            }
        }

        public BCBasicLight createGenericLight()
        {
            BCBasicLight light = new BCBasicLight();
            light.diff = diffuse;
            light.constAtten = constantAttenuation;
            light.linAtten = linearAttenuation;
            light.cubAtten = cubicAttenuation;
            light.specEnable = specEnable;
            light.spec = specular;

            return light;
        }

        /// <summary>
        /// The three columns of the transform act as the light's right, up and forward axes, and
        /// their lengths set the frustum size. Example: axes (2,0,0), (0,1,0), (0,0,4) give
        /// maxRange √21 ≈ 4.58, fov 2·atan(2/4) ≈ 0.93 rad, aspect 2 and far plane 6.
        /// </summary>
        private void getLightData(Matrix lightTransform, out Matrix projection, out Vector3 position, out float maxRange)
        {
            Vector3 x, y, z, position3;
            
            BCMathUtil.decomposeChangeOfFrame3(lightTransform, out x, out y, out z, out position3);
            //Esta maxRange calculo está muy mal (pero solo es para el frustum culling).
            maxRange = (z + x + y).Length();

            float width = x.Length();
            float height = y.Length();
            float depth = z.Length();

            // The horizontal field of view comes from half-width over depth. A width equal to the
            // depth gives 2·atan(1) = π/2.
            float fov = 2 * (float)Math.Atan(width / depth);
            float aspect = width / height;

            // The light sits at the far end of the z axis from the frame origin, for example
            // origin + (0,0,4) in the example above.
            position = position3 + z;

            // This normalizes z and flips it to face back toward the origin. x is then rebuilt
            // from y and z to be perpendicular to both.
            z /= -depth;
            y /= height;
            x = Vector3.Cross(y, z);
            x.Normalize();

            //x = vector de izquierda a derecha de la luz en coords de la EW
            //y = vector de abajo a arriba de la luz en coords de la EW
            //z = vector en el que mira la luz sentido EW -> LW

            projection = BCMathUtil.getViewMatrix(x, y, z, position) * Matrix.CreatePerspectiveFieldOfView(fov, aspect, 5f, depth * 1.5f);
        }

        public INPointLight<D> getLight(string name)
        {
            return BCGeneralUtil.getValues<INPointLight<D>>(lightsDictionary, name);
        }

        public INPointLight<D> getDefaultLight() { return defaultLight; }

        public override void drawShadows(INDataSet<D> dataSet)
        {
            Vector3 cameraPosition = scene.camera.getPosition();
            this.selectedLightsCache.clear();
            BCBasicLight light;
            float distSQToEye;
            //Insertion sort de las luces
            for (int i = 0; i < lightsList.Count; i++)
            {
                light = lightsList[i].getLightData();
                distSQToEye = Vector3.DistanceSquared(cameraPosition, light.getLightVector());
                lightsList[i].setLastDistanceSQToEye(distSQToEye);
                // A light passes when its squared distance is under frustumRangeSQ plus the square
                // of its range, and its bounding volume is not outside the current frustum.
                if (distSQToEye < (frustumRangeSQ + light.range * light.range) && !lightsList[i].getBounding().outside(dataSet.frustum))
                {
                    if (this.selectedLightsCache.Count() == 0)
                    {
                        this.selectedLightsCache.AddFirst(lightsList[i]);
                    }
                    else
                    {
                        LinkedListNode<INPointLight<D>> current = this.selectedLightsCache.First();
                        while (current != null)
                        {
                            // The strict comparison places a new light after any kept light at an
                            // equal distance.
                            if (distSQToEye < current.Value.getLastDistanceSQToEye())
                            {
                                break;
                            }
                            current = current.Next;
                        }
                        if (current == null)
                        {
                            this.selectedLightsCache.AddLast(lightsList[i]);
                        }
                        else
                        {
                            this.selectedLightsCache.AddBefore(current, lightsList[i]);
                        }
                        // Once the list exceeds the drawable count by one, the farthest light is
                        // dropped. With a cap of 2 and distances 9, 4, 16, the list goes [9],
                        // [4,9], [4,9,16], then [4,9].
                        if (this.selectedLightsCache.Count() == lightDrawerPoint.getDrawableLightCount() + 1)
                        {
                            this.selectedLightsCache.Remove(selectedLightsCache.Last());
                        }
                    }
                }
            }

            // Caches are refreshed before the shadow pass, so lights that are about to be drawn
            // have current cached maps.
            updateCache(dataSet.gameTime);

            shadow.beginShadow(INEngine.instance.device);

            // The target is cleared to white with depth 1 before any light draws into it.
            INEngine.instance.device.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.White, 1f, 0);

            this.lightDrawerPoint.reset();

            LinkedListNode<INPointLight<D>> currentLight = this.selectedLightsCache.First();
            int lightIndex = 0;
            while (currentLight != null)
            { 
                // Each light's position in the sorted list is its slot index in the drawer, so the
                // nearest light gets slot 0.
                currentLight.Value.drawOnShadowMap(dataSet.gameTime, lightIndex);
                currentLight = currentLight.Next;
                lightIndex++;
            }

            this.lightDrawerPoint.setDefaultViewport(INEngine.instance.device);

            shadow.endShadow(INEngine.instance.device);

            // The blurred texture replaces the raw shadow map that effects read later.
            shadow.shadowMap = INPointLightCondition<D>.gaussBlur.blurTexture(shadow.shadowMap);
        }

        public override INEffectBuilder<D> getConditionedEffectBuilder(string name, BCPropertyScript builderScript)
        {
            // The prefix checks run first, so any name beginning with "lights" or "depth-store"
            // goes to those builders. The other names must match exactly.
            if (name.StartsWith("lights"))
            {
                return lightsBuilder;
            }
            else if (name.StartsWith("depth-store"))
            {
                return depthStoreBuilder;
            }
            else if (name.Equals("shadow-coords"))
            {
                return shadowCoodsBuilder;
            }
            else if (name.Equals("shadow-map"))
            {
                // Unlike the other builders, this one is created anew on every request.
                return new INShadowMapBuilder<D>();
            }
            else if (name.Equals("shadow-param-light-setter"))
            {
                return lightSetterBuilder;
            }
            else if (name.Equals("instanced-light-setter"))
            {
                return instancedLightBuilder;
            }
            // Names that match none of the cases are resolved by the base condition.
            return base.getConditionedEffectBuilder(name, builderScript);
        }
    }
}
