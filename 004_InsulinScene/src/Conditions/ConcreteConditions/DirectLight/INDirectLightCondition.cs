/*
 * Sets up a shadow-casting directional light from script values, renders one shadow pass per split
 * between consecutive shadow distances, and hands out effect builders by name. The constructor
 * reads the light, the split distances and the shadow-map layout, and sizes one projection,
 * bounding node and oriented box per split. drawShadows fills those per-split arrays first, then
 * renders every split under inverted culling between beginShadow and endShadow, and finally
 * replaces the shadow map with a blurred copy. getConditionedEffectBuilder returns the builders
 * made here, so each name maps to one shared instance per condition.
 */
using Insulin.Scene.Conditions.EffectBuilding;
using Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Light;
using SyveVel.Common;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Script;
using SyveVel.Util.RenderStates;
using Insulin.Scene.Conditions.ConcreteConditions.DirectLight.Builders;
using SyveVel.Util.Drawing.Filters;
using SyveVel.Util.Drawing.Viewports;
using SyveVel.Common.Bounding.OrientedCube;
using SyveVel.Util.Content;

namespace Insulin.Scene.Conditions.ConcreteConditions.DirectLight
{
    public class INDirectLightCondition<D> : INDisplayCondition<D>
    {
        public const string NAME = "direct-light";
        /// <summary>
        /// Prefix passed to the main light's setPrefix.
        /// </summary>
        public const string MAIN_LIGHT_PREFIX = "m";

        private BCBasicLight mainLight;
        private float[] shadowDistances;
        private float lightBackAmmount;
        private float lightFrontAmmount;
        private Matrix[] shadowProjections;
        private BCBasicNode[] shadowBoundingNodes;
        private BCOrientedCubeBounding[] shadowBoundings;
        private BCLightDrawer_Direct lightDrawer;
        private INDirectLightEffectBuilder<D> mainLightBuilder;
        private INDepthStoreBuilder<D> depthStoreBuilder;

        /// <summary>
        /// Static inside a generic class, so one blur helper exists per constructed type
        /// INDirectLightCondition&lt;D&gt;; the constructor creates it on the first construction
        /// for that D and every later instance reuses it.
        /// </summary>
        private static BCGaussianBlurHelper gaussBlur;
        
        private INDirectShadowCoordsBuilder<D> shadowCoordsBuilder = new INDirectShadowCoordsBuilder<D>();
        private INShadowMapBuilder<D> shadowMapBuilder = new INShadowMapBuilder<D>();
        private INSingleLightSetterBuilder<D> lightSetterBuilder = new INSingleLightSetterBuilder<D>();
        private INEmptyBuilder <D> instancedLightSetter = new INEmptyBuilder<D>();
        /// <summary>
        /// Pushed before the shadow passes and popped after them in drawShadows, so the cull state
        /// is restored once all splits are drawn.
        /// </summary>
        private BCInvertCullRenderStrategy invertCull = new BCInvertCullRenderStrategy();

        public INDirectLightCondition(INScene<D> scene, string name, BCPropertyScript script) :
                base(scene, name, script) {
            
            if(gaussBlur == null) {
                gaussBlur = getGaussianBlur();
            }

            this.mainLight = new BCBasicLight();
            this.mainLight.type = BCBasicLight.DIRECTIONAL_LIGHT;
            this.mainLight.diff = script.getColor("light-diff");
            this.mainLight.specEnable = script.getBoolean("light-spec-enable");
            if (this.mainLight.specEnable) {
                this.mainLight.spec = script.getColor("light-spec");
            }
            this.mainLight.useShadows = true;
            // The direction is stored as the translation part of the transform; drawShadows reads
            // it back with extractPosition.
            this.mainLight.transform = Matrix.CreateTranslation(script.getVector3("light-direction"));
            this.mainLight.range = script.getFloat("light-range");
            this.mainLight.setPrefix(MAIN_LIGHT_PREFIX);
            
            this.lightFrontAmmount = script.getFloat("light-front-ammount");
            this.lightBackAmmount = script.getFloat("light-back-ammount");
            
            // N distances give N-1 splits, each between distance i and i+1: "1 10 50 200" yields
            // three, covering 1–10, 10–50 and 50–200. A single distance gives zero splits; an
            // empty array would make the -1 sized arrays below throw.
            this.shadowDistances = BCParseUtil.getFloatArray(script.getString("shadow-distances"));

            this.shadowProjections = new Matrix[this.shadowDistances.Length - 1];
            this.shadowBoundingNodes = new BCBasicNode[this.shadowDistances.Length - 1];
            this.shadowBoundings = new BCOrientedCubeBounding[this.shadowDistances.Length - 1];
            // Each box wraps its own node with unit extent; drawShadows overwrites the node
            // transform and the extent every frame.
            for (int i=0 ; i<this.shadowBoundingNodes.Length ; i++) {
                this.shadowBoundingNodes[i] = new BCBasicNode();
                this.shadowBoundings[i] = new BCOrientedCubeBounding(this.shadowBoundingNodes[i], Vector3.One);
            }
            
            BCViewportDivider[] dividers = new BCViewportDivider[2]{
                BCVerticalViewportDivider.instance,
                BCHorizontalViewportDivider.instance
            };
            BCComposedViewportDivider divider = new BCComposedViewportDivider(dividers);
            // The map size, composed divider and pixel separation all go to the light drawer,
            // which setShadowProjection later uses to place split i.
            this.lightDrawer = new BCLightDrawer_Direct(
                script.getInt("shadow-map-size"), divider, script.getInt("shadow-map-viewport-separation-pixels"));
            
            this.mainLightBuilder = new INDirectLightEffectBuilder<D>(script, this);
            // Built after lightDrawer because it takes that drawer's depth store feeder.
            this.depthStoreBuilder = new INDepthStoreBuilder<D>(
                this.lightDrawer.getDepthStoreFeeder(), "depth-store-function-direct");
        }

        public override void syncInit() {
        }

        public BCBasicLight getMainLight() {
            return this.mainLight;
        }

        public BCLightDrawer_Direct getLightDrawer() {
            return this.lightDrawer;
        }

        public override void drawShadows(INDataSet<D> dataSet) {
            // The out arguments write directly into shadowProjections[i] and the node transform,
            // and the largest box vertex becomes the box's local extent, so box i matches the
            // volume split i covers.
            for (int i=0 ; i<this.shadowDistances.Length - 1 ; i++) {
                BCMathUtil.getDirectLightProjection(this.scene.camera,
                    this.shadowDistances[i], this.shadowDistances[i+1], 1.0f,
                    BCMathUtil.extractPosition(this.mainLight.getTransform()),
                    this.lightBackAmmount, this.lightFrontAmmount, -1,
                    out this.shadowProjections[i],
                    out Vector3 maxOBBVertex, out this.shadowBoundingNodes[i].transform);
                this.shadowBoundings[i].setLocalExtent(maxOBBVertex);
            }

            this.invertCull.push(INEngine.instance.device);

            shadow.beginShadow(INEngine.instance.device);
            // Cleared once before the loop, so all splits draw into one target that is not cleared
            // between them.
            INEngine.instance.device.Clear(
                Microsoft.Xna.Framework.Graphics.ClearOptions.DepthBuffer | 
                Microsoft.Xna.Framework.Graphics.ClearOptions.Target,
                Microsoft.Xna.Framework.Graphics.Color.White, 1.0f, 0
            );

            INSceneNode<D> node = null;
            for (int i=0 ; i<this.shadowProjections.Length ; i++) {
                // When this returns false, split i is skipped completely, including its
                // flushEffects call.
                if (this.lightDrawer.setShadowProjection(
                    INEngine.instance.device, this.shadowProjections[i], i)) {
                
                    // Only visible nodes whose owner bounding intersects box i are drawn; every
                    // static and dynamic part of such a node registers for split i and then draws.
                    var treeStep = dataSet.visibleNodes.First();
                    while(treeStep != null) {
                        node = treeStep.Value.getData();
                        if (!this.shadowBoundings[i].Intersects(node.owner.bounding)) {
                            treeStep = treeStep.Next;
                            continue;
                        }
                        for (int j=0 ; j<node.getStaticVisualPartsCount() ; j++) {
                            node.getStaticVisualParts()[j].registerForShadowDraw(
                                this, dataSet.gameTime, i);
                            node.getStaticVisualParts()[j].slowerShadowMapDraw(
                                this, dataSet.gameTime, i);
                        }
                        var nodeStep = node.getDynamicVisualParts().First();
                        while(nodeStep != null) {
                            nodeStep.Value.registerForShadowDraw(
                                this, dataSet.gameTime, i);
                            nodeStep.Value.slowerShadowMapDraw(
                                this, dataSet.gameTime, i);
                            nodeStep = nodeStep.Next;
                        }
                        treeStep = treeStep.Next;
                    }

                    // Scene-level static and dynamic objects are drawn for every split without any
                    // box test.
                    for (int j=0 ; j<this.scene.staticSceneObjects.Count ; j++) {
                        this.scene.staticSceneObjects[j].registerForShadowDraw(
                            this, dataSet.gameTime, i);
                        this.scene.staticSceneObjects[j].slowerShadowMapDraw(
                            this, dataSet.gameTime, i);
                    }

                    var partStep = this.scene.dynamicSceneObjects.First();
                    while (partStep != null) {
                        partStep.Value.registerForShadowDraw(this, dataSet.gameTime, i);
                        partStep.Value.slowerShadowMapDraw(this, dataSet.gameTime, i);
                        partStep = partStep.Next;
                    }
                    // Flushed once per split, after all registrations for index i.
                    flushEffects(dataSet.gameTime);
                }
            }

            shadow.endShadow(INEngine.instance.device);

            this.invertCull.pop(INEngine.instance.device);

            // The blur runs after endShadow, and its result replaces shadowMap.
            shadow.shadowMap = INDirectLightCondition<D>.gaussBlur.blurTexture(shadow.shadowMap);
        }

        public override INEffectBuilder<D> getConditionedEffectBuilder(string name,
                BCPropertyScript builderScript) {
            // "lights" and "depth-store" match by prefix, so "lights-main" also returns
            // mainLightBuilder; the other names must match exactly, and anything else falls back
            // to the base class.
            if (name.StartsWith("lights")) {
                return this.mainLightBuilder;
            }else if(name.StartsWith("depth-store")) {
                return this.depthStoreBuilder;
            }else if (name.Equals("shadow-coords")) {
                return this.shadowCoordsBuilder;
            }else if (name.Equals("shadow-map")) {
                return this.shadowMapBuilder;
            }else if (name.Equals("shadow-param-light-setter")) {
                return this.lightSetterBuilder;
            }else if (name.Equals("instanced-light-setter")) {
                return this.instancedLightSetter;
            }
            return base.getConditionedEffectBuilder(name, builderScript);
        }
    }
}
