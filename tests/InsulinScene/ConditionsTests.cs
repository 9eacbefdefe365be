/*
 * Exercises OSD's display conditions, effect builders, feeders, registrators, aux lights,
 * level-of-detail picking and point lights against a scene made from the test data. Every test
 * goes through start, which resets the global singletons it touches, builds an engine, runs one
 * frame, adds the test data's shader functions and effect bytes to the global registries, and
 * clears the static model, part and mesh caches. Tests then add objects with addObject or
 * addPlaced and advance frames with tick, which fails on any global application exception. Finally
 * they read back the parameters the engine left in the shaders' effects. PlacedObject and
 * PlacedPart let a test fix a part's center and the texture components it reports, which the
 * instancing tests use to tell instances apart.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Game.Game;
using Game;
using Insulin.Scene.Conditions.ConcreteConditions.AuxLight;
using Insulin.Scene.Conditions.ConcreteConditions.DirectLight;
using Insulin.Scene.Conditions.ConcreteConditions.PointLight;
using Insulin.Scene.Conditions.EffectBuilding.ConcreteBuilders;
using Insulin.Scene.Conditions.EffectBuilding;
using Insulin.Scene.Conditions.FeederUpdaters;
using Insulin.Scene.Conditions.Model;
using Insulin.Scene.Conditions.ModelRegistrator;
using Insulin.Scene.Conditions;
using Insulin.Scene.Object;
using Insulin.Scene.Util.ConcreteObjects.Base;
using Insulin.Scene;
using Insulin;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Common.Threading.Pool;
using SyveVel.Effects;
using SyveVel.Environment.Light.Shadows.Coords.Projection;
using SyveVel.Environment.Light;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Environment;
using SyveVel.Script;
using SyveVel.Util.GlobalInfo;
using Tests;
using Xunit;

namespace InsulinSceneTests
{
    public class ConditionsTests
    {
        /// <summary>
        /// The test data, named from OSD's folder, which the running engine reads under.
        /// </summary>
        private const string DATA = "../../Data/Conditions/";

        /// <summary>
        /// Starts OSD as its start test does and runs its first frame; the effects the test data asks
        /// for are added to the engine's effect store from the data's own store.
        /// </summary>
        private static SceneState startOsd()
        {
            return start(new GameInitializer());
        }

        /// <summary>
        /// OSD's scene state on the test data's scene script, whose direct light has aux lights.
        /// </summary>
        private class DataSceneInitializer : INInitializer
        {
            /// <summary>
            /// Script file name relative to DATA; the DATA prefix is added only when the state is
            /// built.
            /// </summary>
            private string sceneScript;

            public DataSceneInitializer(string sceneScript)
            {
                this.sceneScript = sceneScript;
            }

            public void initialize(INEngine engine)
            {
                // Only the scene script comes from the test data; the octree path has no DATA
                // prefix, so it is OSD's own octree content.
                engine.addState(new SceneState(SceneState.ID, engine, DATA + sceneScript, "Content/scenes/octree"));
                // Makes the state just added the current one under SceneState.ID, the same ID
                // start uses to fetch it after the first frame.
                engine.changeState(SceneState.ID);
            }
        }

        private static SceneState startDataScene()
        {
            // "scene" is the script under DATA; the point-light test passes "pointScene" to start
            // instead.
            return start(new DataSceneInitializer("scene"));
        }

        /// <summary>
        /// Shader functions the test data names beside the ones OSD registers: feeder class, function.
        /// </summary>
        private static readonly string[][] functions = {
            new[] { "SyveVel.Environment.Light.BCBasicLight", "Shader.Light.Classic.PixelPointLight" },
            new[] { "SyveVel.Environment.Light.BCInstancingLights", "Shader.Light.Instanced.Aux" },
            new[] { "SyveVel.Environment.Texture.Feeder.BCInstancedTextureFeeder", "Shader.Texture.Instanced" },
            new[] { "SyveVel.Environment.BCFog", "Environment.Fog" },
            new[] { "SyveVel.Environment.Light.Shadows.Coords.Projection.BCProjectionCoordsGenerator_Point", "Shadow.Coords.Point" },
            new[] { "SyveVel.Environment.Light.Shadows.Coords.Projection.BCProjectionCoordsGenerator_Direct", "Shadow.Coords.Direct" },
            new[] { "SyveVel.Environment.Light.Shadows.BCShadowManager", "Shadow.Map" },
            new[] { "SyveVel.Environment.Light.Shadows.Coords.Projection.BCDepthStoreFeeder", "Shadow.DepthStore" },
            new[] { "SyveVel.Environment.Texture.Feeder.BCTimedTextureFeeder", "Shader.Texture.Motion.ScrollTexture" },
        };

        /// <summary>
        /// Returns the SceneState that the initializer registered under SceneState.ID. The extra
        /// functions and effect bytes are added only after the first frame, and the caches are
        /// cleared after it as well.
        /// </summary>
        private static SceneState start(INInitializer initializer)
        {
            // The pool is a static singleton, cleared here so no pool from an earlier test's
            // engine is still set when this engine is built.
            BCThreadPool.instance = null;
            // A descriptor missing in an earlier test is not reported again here.
            BCGlobalInfo.instance.effetContentException = "";
            // Global info is a singleton that outlives each test, so this flag is reset by hand,
            // like the exception text above.
            BCGlobalInfo.instance.gatheringEffectDescriptors = false;
            // Chosen before the engine is built, so the engine's content loads, including the DATA
            // paths, are taken relative to OSD's folder.
            ProgramFolder.use("OSD");
            INEngine engine = new INEngine(initializer, "Content/gameAssets/whiteBackground");
            // The first frame runs before the extra functions are added, so any of them OSD has
            // registered by then are found by ContainsKey below and kept as OSD made them.
            engine.Tick();
            // function[0] is the feeder class and function[1] the id. The id is also passed as the
            // alias and, with .fxh appended, as the include file; for example, Environment.Fog
            // gets Environment.Fog.fxh.
            foreach (string[] function in functions)
                if (!BCEffectFeeder.effectRegistry.feederInfoByFunctionID.ContainsKey(function[1]))
                    BCEffectFeeder.effectRegistry.addFunction(function[0], function[1], "", function[1], function[1] + ".fxh");
            // Loaded through the engine's content manager, so it needs the engine built above.
            // Each key and byte array is copied into the global store.
            foreach (KeyValuePair<string, byte[]> entry in engine.content.Load<BCEffectStore>(DATA + "effectStore").store)
                BCGlobalInfo.instance.effectStore.add(entry.Key, entry.Value);
            // These caches are static, so clearing them keeps models, parts and meshes loaded by
            // an earlier test or by the first frame out of this test's lookups.
            INModelData<object>.clearLoadedModels();
            INInstancedLODModelPart<object>.clearLoadedParts();
            INMeshManager.instance.releaseMeshes();
            return (SceneState)engine.getState(SceneState.ID);
        }

        /// <summary>
        /// Each frame is checked right after it runs, so a failing test stops at the first frame
        /// that left a global exception.
        /// </summary>
        private static void tick(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                INEngine.instance.Tick();
                Exception failure = BCGlobalInfo.instance.getGlobalApplicationException();
                // With no failure the message argument is null and the assertion passes.
                Assert.True(failure == null, failure?.ToString());
            }
        }

        /// <summary>
        /// Builds the object from an entity script under DATA, sets its scene, then gives it the
        /// starting condition its script names, and only then adds it as a dynamic object. Every
        /// helper here follows this same order.
        /// </summary>
        private static INSceneObjectBase<object> addObject(INScene<object> scene, string entity)
        {
            INSceneObjectBase<object> sceneObject = new INSceneObjectBase<object>(new BCPropertyScript(DATA + entity), 0, 0);
            sceneObject.setScene(scene);
            sceneObject.setDisplayCondition(sceneObject.getStartingCondition());
            scene.addDynamicObject(sceneObject);
            return sceneObject;
        }

        /// <summary>
        /// A long-lived aux light at a position, in every node the part's logic reaches.
        /// </summary>
        private static void light(INScenePart<object> part, Vector3 position, Color color)
        {
            // As the fade test reads them back, the arguments are position, range 5, span 1000,
            // attenuation 1, 0, 0 and colour. part.owner.owner is the scene, the same last
            // argument that test passes.
            INAuxLight<object> auxLight = INAuxLight<object>.getAuxLight(position, 5, 1000, 1, 0, 0, color, part.owner.owner);
            // notifyAddition is called once per node the light is added to, so each node's hold on
            // it is counted separately.
            for (LinkedListNode<INSceneNode<object>> node = part.getLogicIntersectingSet().First(); node != null; node = node.Next)
            {
                auxLight.notifyAddition();
                node.Value.addAuxLight(auxLight);
            }
        }

        /// <summary>
        /// An object a game places: its part stands at a given center and shows given texture
        /// coordinates.
        /// </summary>
        private class PlacedObject : INSceneObjectBase<object>
        {
            /// <summary>
            /// Fixed point that every part of this object reports as its center, whatever its
            /// transform.
            /// </summary>
            public Vector3 center;
            /// <summary>
            /// Read through the part's texture.components feature. The helpers set it before the
            /// object joins a scene; the light tests leave it null.
            /// </summary>
            public float[] textureComponents;

            public PlacedObject(string entity, Vector3 center) : base(new BCPropertyScript(DATA + entity), 0, 0)
            {
                this.center = center;
            }

            /// <summary>
            /// Every visual part of this object is a PlacedPart, so the base class's parts report
            /// this object's center and components.
            /// </summary>
            protected override INSceneVisualPartBase<object> createVisualPart(int partNumber)
            {
                return new PlacedPart(this, partNumber);
            }
        }

        private class PlacedPart : INSceneVisualPartBase<object>
        {
            private PlacedObject placed;

            public PlacedPart(PlacedObject owner, int partNumber) : base(owner, partNumber, 0)
            {
                placed = owner;
            }

            /// <summary>
            /// The instancing light test relies on this to put the two instances at z 1 and z 10,
            /// near their lights at z 2 and z 9.
            /// </summary>
            public override Vector3 getCenter()
            {
                return placed.center;
            }

            public override object getFeature(string featureName)
            {
                // Only texture.components is answered here; every other feature name goes to the
                // base part.
                return featureName == "texture.components" ? placed.textureComponents : base.getFeature(featureName);
            }
        }

        private static PlacedObject addPlaced(INScene<object> scene, string entity, Vector3 center, float[] textureComponents)
        {
            // The components are set before setScene and the add, so they are already there when
            // the object joins the scene.
            PlacedObject placed = new PlacedObject(entity, center);
            placed.textureComponents = textureComponents;
            placed.setScene(scene);
            placed.setDisplayCondition(placed.getStartingCondition());
            scene.addDynamicObject(placed);
            return placed;
        }

        [Fact]
        public void ObjectsDrawnInBatchAndInstancedInOsdsSceneLetTheFramesReturn()
        {
            SceneState state = startOsd();
            addObject(state.scene, "boxEntity");
            addPlaced(state.scene, "texturedEntity", Vector3.Zero, new float[] { 1, 2, 3, 4 });
            // With start's frame, these three make four frames.
            tick(3);
            // At 60 frames a second each frame adds TicksPerSecond / 60 = 166666 ticks, so the
            // later of the two data sets must stand at 4 × 166666 = 666664 ticks.
            Assert.Equal(TimeSpan.TicksPerSecond / 60 * 4, Math.Max(state.scene.dataSet1.gameTime.TotalGameTime.Ticks, state.scene.dataSet2.gameTime.TotalGameTime.Ticks));
        }

        [Fact]
        public void BatchedPartsWhoseAuxLightChangedAreDrawnAloneEachWithItsLight()
        {
            INScene<object> scene = startDataScene().scene;
            INScenePart<object> near = addObject(scene, "nearLitEntity").getVisualPart(0);
            INScenePart<object> far = addObject(scene, "farLitEntity").getVisualPart(0);
            // Red light near the near part at z 2, blue near the far part at z 9.
            light(near, new Vector3(0, 0, 2), Color.Red);
            light(far, new Vector3(0, 0, 9), Color.Blue);
            tick(3);
            Effect effect = scene.getDisplayCondition("direct-light").getEffect(new BCPropertyScript(DATA + "nearLitLod")).effect.getEffect();
            // The expected z is the far light's 9, not the near light's 2. The effect looked up
            // for nearLitLod last fed the far part's own light, which shows the parts were not
            // drawn under one shared light.
            Assert.Equal(9f, effect.Parameters["lightVecta"].GetValueVector3().Z);
        }

        [Fact]
        public void InstancesLitFromTwoAuxLightsEachGetTheirNearestLight()
        {
            INScene<object> scene = startDataScene().scene;
            INScenePart<object> near = addPlaced(scene, "litEntity", new Vector3(0, 0, 1), null).getVisualPart(0);
            INScenePart<object> far = addPlaced(scene, "litEntity", new Vector3(0, 0, 10), null).getVisualPart(0);
            light(near, new Vector3(0, 0, 2), Color.Red);
            light(far, new Vector3(0, 0, 9), Color.Blue);
            tick(3);
            Effect effect = scene.getDisplayCondition("direct-light").getEffect(new BCPropertyScript(DATA + "litLod")).effect.getEffect();
            Vector4[] lights = effect.Parameters["perInstanceVectora"].GetValueVector4Array(2);
            // Instance order in the array is not fixed, so the z values are sorted. {2, 9} shows
            // each instance carried its own light rather than both taking the same one.
            Assert.Equal(new[] { 2f, 9f }, new[] { lights[0].Z, lights[1].Z }.OrderBy(z => z));
        }

        [Fact]
        public void InstancedTexturesAreFedPerInstanceByTheBuilderAndByTheTextureFeature()
        {
            INScene<object> scene = startDataScene().scene;
            PlacedObject first = addPlaced(scene, "texturedEntity", Vector3.Zero, new float[] { 1, 2, 3, 4 });
            PlacedObject second = addPlaced(scene, "texturedEntity", Vector3.Zero, new float[] { 5, 6, 7, 8 });
            tick(3);
            INModelPart<object> drawPart, shadowPart;
            first.getModelPart(scene, "direct-light", 0, 0, out drawPart, out shadowPart);
            // LOD 0 is the one the test's parts are drawn with, since all stand at the origin.
            INLODModelPart<object> lod = drawPart.getLOD(0);
            Effect effect = lod.getEffect().effect.getEffect();
            Vector4[] coordinates = effect.Parameters["perInstanceCoordinates"].GetValueVector4Array(2);
            // First frame check: the builder gave each instance its own components. The X values
            // are sorted because instance order is not fixed.
            Assert.Equal(new[] { 1f, 5f }, new[] { coordinates[0].X, coordinates[1].X }.OrderBy(x => x));

            // A game feeding the instances itself, one feature per instance, second instance first.
            INInstancedTextureFeature<object> secondFeature = new INInstancedTextureFeature<object>(second.getVisualPart(0), drawPart);
            INInstancedTextureFeature<object> firstFeature = new INInstancedTextureFeature<object>(first.getVisualPart(0), drawPart);
            // reset is called only on the feature updated first. The asserts below expect the
            // slots in update order, so slot 0 holds the second object's components and slot 1 the
            // first object's.
            secondFeature.reset();
            secondFeature.update(new GameTime(), second.getVisualPart(0));
            firstFeature.update(new GameTime(), first.getVisualPart(0));
            // feed writes the collected components into perInstanceCoordinates of the LOD's effect
            // for its mesh part.
            lod.getFeeder("InstancedTexture").feed(lod.getEffect().effect, lod.getMeshPart());
            coordinates = effect.Parameters["perInstanceCoordinates"].GetValueVector4Array(2);
            Assert.Equal(new Vector4(5, 6, 7, 8), coordinates[0]);
            Assert.Equal(new Vector4(1, 2, 3, 4), coordinates[1]);
        }

        [Fact]
        public void ConditionsAreSetUpFromTheSceneScriptAndAnUnknownNameIsRefused()
        {
            INScene<object> scene = startDataScene().scene;
            INDisplayCondition<object> direct = scene.getDisplayCondition("direct-light");
            // Assert.Equal on sequences compares order as well, so the list must hold direct-light
            // before neutral.
            Assert.Equal(new[] { direct, scene.getDisplayCondition("neutral") }, scene.getConditionsList());

            // Ambient from amb-base and amb-multiplier: the builder hands the colours to each entity's feeder.
            List<INConcreteEffect<object>> effects = new List<INConcreteEffect<object>>();
            // The builder is asked with no script. Its concrete effects for the
            // PREPATARION_SINGLE_1 group are appended to effects, of which only the first is read.
            direct.getConditionedEffectBuilder("ambient-light", null).addConcreteEffects(null, INEffectGroups.PREPATARION_SINGLE_1, effects, direct);
            BCEffectFeeder feeder; bool changesInBatch; string type; List<INFeederUpdater<object>> updaters;
            // Locates the ambient feeder for the entity "box"; the other out values are not
            // checked here.
            effects[0].feederLocator.locateFeederData("box", null, out changesInBatch, out feeder, out type, out updaters);
            Assert.Equal(new Color(10, 20, 30, 255), ((BCAmbientLight)feeder).ambientBase);
            Assert.Equal(new Color(1, 2, 3, 255), ((BCAmbientLight)feeder).ambientMultiplier);
            // A condition the script gives no ambient settings yields null here, not an exception.
            Assert.Null(scene.getDisplayCondition("neutral").getConditionedEffectBuilder("ambient-light", null));

            // A shadow manager from shadow-map-sampler and its settings; none without.
            Assert.Equal(0.2f, direct.getShadowManager().lbrAmmount);
            Assert.Equal(0.001f, direct.getShadowManager().epsilon);
            Assert.Null(scene.getDisplayCondition("neutral").getShadowManager());

            // Asking the factory for a condition name it does not know throws, and the message
            // names the condition.
            Exception refused = Assert.ThrowsAny<Exception>(() => INDisplayConditionFactory<object>.getCondition(scene, "sun-light", new BCPropertyScript(DATA + "directLight")));
            Assert.Contains("Unknown condition sun-light", refused.Message);
        }

        [Fact]
        public void EffectBuilderFactoryMapsNamesAndAsksTheConditionForTheRest()
        {
            INScene<object> scene = startDataScene().scene;
            INDisplayCondition<object> direct = scene.getDisplayCondition("direct-light");
            BCPropertyScript script = new BCPropertyScript(DATA + "mixLod");
            // Names the factory knows map straight to builder types; quality-high maps to an empty
            // builder.
            Assert.IsType<INColorBuilder<object>>(INEffectBuilderFactory<object>.getBuilder("color", script, direct));
            Assert.IsType<INEmptyBuilder<object>>(INEffectBuilderFactory<object>.getBuilder("quality-high", script, direct));
            Assert.IsType<INFogBuilder<object>>(INEffectBuilderFactory<object>.getBuilder("fog", script, direct));
            Assert.IsType<INInstancedTextureBuilder<object>>(INEffectBuilderFactory<object>.getBuilder("instanced-texture", script, direct));
            // "lights" is not mapped by name, so the factory hands back the very builder the
            // condition gives for the same script.
            Assert.Same(direct.getConditionedEffectBuilder("lights", script), INEffectBuilderFactory<object>.getBuilder("lights", script, direct));
            Assert.IsType<INAmbientBuilder<object>>(INEffectBuilderFactory<object>.getBuilder("ambient-light", script, direct));
            Exception refused = Assert.ThrowsAny<Exception>(() => INEffectBuilderFactory<object>.getBuilder("sparkles", script, direct));
            // Unlike the condition test's Contains, this message is matched exactly.
            Assert.Equal("Unknown effect type: sparkles", refused.Message);
        }

        [Fact]
        public void MixerOrdersEffectsByGroupTakingOneBuilderPerSingleGroup()
        {
            INScene<object> scene = startDataScene().scene;
            INDisplayCondition<object> direct = scene.getDisplayCondition("direct-light");
            BCPropertyScript script = new BCPropertyScript(DATA + "mixLod");
            // The script's "effects" string is split on '|' and each name becomes one builder, in
            // the script's order, so the mixer sees fog first.
            INEffectBuilder<object>[] builders = script.getString("effects").Split('|')
                .Select(name => INEffectBuilderFactory<object>.getBuilder(name, script, direct)).ToArray();
            INConcreteEffect<object>[] mixed = INConcreteEffectMixer<object>.mixConcreteEffects(script, builders, direct);
            // Fog (801) listed first comes last; the two colours (single group 101) give one; the two
            // scrolls (normal group 600) both stay.
            Assert.Equal(new[] { "Shader.ColorSet", "Shader.Light.Ambient", "Shader.Texture.Motion.ScrollTexture", "Shader.Texture.Motion.ScrollTexture", "Environment.Fog" },
                mixed.Select(effect => effect.function.alias));
        }

        [Fact]
        public void ConditionEffectsAreCachedPerEffectsStringAndEachEntityGetsItsOwnFeeders()
        {
            INDisplayCondition<object> direct = startDataScene().scene.getDisplayCondition("direct-light");
            BCPropertyScript red = new BCPropertyScript(DATA + "boxLod");
            BCPropertyScript blue = new BCPropertyScript(DATA + "blueLod");
            INEffect<object> effect = direct.getEffect(red);
            // The same "effects" string gives the same effect, built from the first script.
            Assert.Same(effect, direct.getEffect(blue));
            // scrollFogLod has a different "effects" string, so it gets its own effect.
            Assert.NotSame(effect, direct.getEffect(new BCPropertyScript(DATA + "scrollFogLod")));
            INFeederGroup<object> box = effect.createFeederGroup("box", red);
            INFeederGroup<object> other = effect.createFeederGroup("other", blue);
            // Each createFeederGroup call makes new feeders, so two entities never share a colour
            // feeder.
            Assert.NotSame(box.getFeeder("color"), other.getFeeder("color"));
            // Though this group was made with blueLod, its colour is red: it comes from boxLod,
            // the script the cached effect was built from.
            Assert.Equal(new Color(255, 0, 0, 255).ToVector4(), ((BCColorSet)other.getFeeder("color")).baseColor);
        }

        [Fact]
        public void ScrollAndFogBuildersGiveEachEntityFeedersThatTheirUpdatersKeepCurrent()
        {
            INScene<object> scene = startDataScene().scene;
            INScenePart<object> part = addObject(scene, "boxEntity").getVisualPart(0);
            BCPropertyScript script = new BCPropertyScript(DATA + "scrollFogLod");
            INFeederGroup<object> feeders = scene.getDisplayCondition("direct-light").getEffect(script).createFeederGroup("box", script);
            BCFog fog = (BCFog)feeders.getFeeder("fog");
            // Fog colour, start and range come from scrollFogLod's settings when the group is
            // made, before any update.
            Assert.Equal(new Color(128, 128, 128, 255), fog.fogColor);
            Assert.Equal(5f, fog.fogStart);
            Assert.Equal(50f, fog.fogRange);

            // Arguments in XNA's order: total real, elapsed real, total game and elapsed game
            // time, so half a second elapses in both clocks.
            GameTime halfSecond = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5), TimeSpan.Zero, TimeSpan.FromSeconds(0.5));
            // Updating the "updateable" feeders for the part reports true; the fog updater gives
            // the fog the scene's camera.
            Assert.True(feeders.updateFeeders(halfSecond, part, "updateable"));
            Assert.Same(scene.camera, fog.camera);
            // The scroll feeder's time reads 0.5 after this one half-second update.
            Assert.Equal(0.5f, ((BCTimedTextureFeeder)feeders.getFeeder("TextureScroll")).gTime);
        }

        [Fact]
        public void DirectLightShadowBuildersFeedItsCoordsShadowMapAndDepthStore()
        {
            INDirectLightCondition<object> direct = (INDirectLightCondition<object>)startDataScene().scene.getDisplayCondition("direct-light");
            BCPropertyScript script = new BCPropertyScript(DATA + "shadowLod");
            // Built the same way as in the mixer test, from shadowLod's "effects" names.
            INEffectBuilder<object>[] builders = script.getString("effects").Split('|')
                .Select(name => INEffectBuilderFactory<object>.getBuilder(name, script, direct)).ToArray();
            INConcreteEffect<object>[] mixed = INConcreteEffectMixer<object>.mixConcreteEffects(script, builders, direct);
            Assert.Equal(new[] { "Shadow.Coords.Direct", "Shadow.Map", "Shadow.DepthStore" }, mixed.Select(effect => effect.function.alias));
            BCEffectFeeder[] feeders = new BCEffectFeeder[mixed.Length];
            for (int i = 0; i < mixed.Length; i++)
            {
                bool changesInBatch; string type; List<INFeederUpdater<object>> updaters;
                mixed[i].feederLocator.locateFeederData("box", script, out changesInBatch, out feeders[i], out type, out updaters);
                // Each located feeder has the same type as the feeder registered with its
                // function.
                Assert.Same(mixed[i].function.asociatedFeeder.GetType(), feeders[i].GetType());
            }
            // A coordinate generator of the direct light's drawer; the condition's own shadow map
            // and the drawer's depth store.
            Assert.IsType<BCProjectionCoordsGenerator_Direct>(feeders[0]);
            Assert.Same(direct.getShadowManager(), feeders[1]);
            Assert.Same(direct.getLightDrawer().getDepthStoreFeeder(), feeders[2]);
        }

        [Fact]
        public void AuxLightFadesOverItsSpanOncePerUpdateAndIsSpentAfterIt()
        {
            INScene<object> scene = startDataScene().scene;
            // Range 5, span 2 seconds, attenuation 1, 0.5, 0.25, colour (200, 100, 40).
            INAuxLight<object> auxLight = INAuxLight<object>.getAuxLight(new Vector3(1, 2, 3), 5, 2, 1, 0.5f, 0.25f, new Color(200, 100, 40, 255), scene);
            auxLight.notifyAddition();
            GameTime second = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.5), TimeSpan.Zero, TimeSpan.FromSeconds(1.5));
            // One engine frame runs first, so the two updates below fall within the same engine
            // update.
            tick(1);
            // Two holders update it in one engine update: the time is taken once.
            Assert.True(auxLight.update(second));
            Assert.True(auxLight.update(second));
            float range, constant, linear, cubic; Color color;
            auxLight.getLightData(out range, out constant, out linear, out cubic, out color);
            Assert.Equal(5f, range);
            // Attenuation grows as the light fades: 1, 0.5 and 0.25 divided by the remaining 0.25
            // give 4, 2 and 1.
            Assert.Equal(new[] { 4f, 2f, 1f }, new[] { constant, linear, cubic });
            // Colour scales down by the same remaining quarter: 200, 100 and 40 become 50, 25 and
            // 10.
            Assert.Equal(new Color(50, 25, 10, 255), color);
            // A new engine update lets the same time be taken again, giving 3 seconds against a
            // 2-second span, so the light is spent.
            tick(1);
            Assert.False(auxLight.update(second));

            // The fallback light, made with no span, is fed as it was made: white, attenuation 1.
            INAuxLight<object>.getAuxLight(Vector3.Zero, 0, 0, 1, 0, 0, Color.White, scene).getLightData(out range, out constant, out linear, out cubic, out color);
            Assert.Equal(new[] { 1f, 0f, 0f }, new[] { constant, linear, cubic });
            Assert.Equal(Color.White, color);
        }

        [Fact]
        public void ModelPartsPickTheirLevelOfDetailByDistanceFromTheCamera()
        {
            INScene<object> scene = startDataScene().scene;
            BCPropertyScript draw = new BCPropertyScript(DATA + "lodDraw");
            BCPropertyScript[] lods = { new BCPropertyScript(DATA + "boxLod"), new BCPropertyScript(DATA + "nearLod") };
            // getModelData returns a pair whose a member is the model data. The second call with
            // the same id gives the same instance from the static cache, which start cleared.
            INModelData<object> data = INModelData<object>.getModelData("lod", 0, draw, lods, null, null, scene, "direct-light").a;
            Assert.Same(data, INModelData<object>.getModelData("lod", 0, draw, lods, null, null, scene, "direct-light").a);
            Assert.Equal(1, data.getPartCount());
            INModelPart<object> part = data.getModelPart("lod", lods, 0);
            Assert.Equal(2, part.getLODCount());
            // The camera stands at (0, 2, 10); the levels reach 10 and 20.
            Assert.Equal(0, part.getLODIndex(new Vector3(0, 2, 5)));
            // Distance 15 lies between 10 and 20, so level 1.
            Assert.Equal(1, part.getLODIndex(new Vector3(0, 2, -5)));
            // Distance 60 is past the last level's reach, yet the last level, 1, is still chosen.
            Assert.Equal(1, part.getLODIndex(new Vector3(0, 2, -50)));
            // Each level's mesh part is the one the mesh manager keeps for that level's mesh, mesh
            // for boxLod and nearMesh for nearLod.
            Assert.Same(INMeshManager.instance.getMesh(DATA + "mesh").getPart(0), part.getLOD(new Vector3(0, 2, 5)).getMeshPart());
            Assert.Same(INMeshManager.instance.getMesh(DATA + "nearMesh").getPart(0), part.getLOD(new Vector3(0, 2, -5)).getMeshPart());
        }

        [Fact]
        public void RegistratorsQueueTheirPartsAndTheConditionDrawsTheQueue()
        {
            INScene<object> scene = startDataScene().scene;
            INDisplayCondition<object> direct = scene.getDisplayCondition("direct-light");
            GameTime time = new GameTime();
            // Objects set in the scene but not added to it, registered by hand.
            PlacedObject first = new PlacedObject("texturedEntity", Vector3.Zero) { textureComponents = new float[] { 1, 2, 3, 4 } };
            PlacedObject second = new PlacedObject("texturedEntity", Vector3.Zero) { textureComponents = new float[] { 5, 6, 7, 8 } };
            first.setScene(scene);
            second.setScene(scene);
            INModelPart<object> drawPart, shadowPart;
            // Only the first object's model part is fetched; both registrators below draw that
            // same part.
            first.getModelPart(scene, "direct-light", 0, 0, out drawPart, out shadowPart);
            INModelRegistrator<object>[] instanced = new INModelRegistrator<object>[2];
            for (int i = 0; i < 2; i++)
            {
                // Both registrators are made from the first object's entity script, then tied to
                // different owner parts.
                instanced[i] = INRegistratorFactory<object>.createRegistrator("part-draw", first.getEntityScript(), drawPart);
                instanced[i].setOwnerPart((i == 0 ? first : second).getVisualPart(0));
                // Registering an instanced part queues an instance and returns the LOD it will be
                // drawn with.
                Assert.Same(drawPart.getLOD(0), instanced[i].registerModel(time));
            }
            BCInstanceManagerVisitor visitor = (BCInstanceManagerVisitor)drawPart.getLOD(0).getDrawVisitor("InstanceManager");
            // The instance manager of that LOD now holds both queued instances.
            Assert.Equal(2, visitor.instanceCount);
            // Flushing draws the queue: one draw covers both instances, and the visitor's count
            // goes back to 0.
            direct.flushEffects(time);
            // One draw of the queued part, for both instances, each with its own coordinates.
            Assert.Equal(2, ((BCInstancedMeshPart)drawPart.getLOD(0).getMeshPart()).instanceCount);
            Assert.Equal(0, visitor.instanceCount);
            Vector4[] coordinates = drawPart.getLOD(0).getEffect().effect.getEffect().Parameters["perInstanceCoordinates"].GetValueVector4Array(2);
            Assert.Equal(new[] { 1f, 5f }, new[] { coordinates[0].X, coordinates[1].X }.OrderBy(x => x));

            // A batched part takes its owner's transform; an empty one queues nothing; an unknown kind is refused.
            INSceneObjectBase<object> box = new INSceneObjectBase<object>(new BCPropertyScript(DATA + "boxEntity"), 0, 0);
            box.setScene(scene);
            box.getModelPart(scene, "direct-light", 0, 0, out drawPart, out shadowPart);
            INModelRegistrator<object> batched = INRegistratorFactory<object>.createRegistrator("part-draw", box.getEntityScript(), drawPart);
            batched.setOwnerPart(box.getVisualPart(0));
            // A batched registration returns a LOD whose draw transform is the owner part's
            // transform.
            Assert.Equal(box.getVisualPart(0).getTransform(), batched.registerModel(time).getDrawTransform());
            // Flushed so the batched part queued above does not stay in the condition's queue.
            direct.flushEffects(time);
            // An object-draw registrator for the box queues nothing and returns null.
            Assert.Null(INRegistratorFactory<object>.createRegistrator("object-draw", box.getEntityScript(), drawPart).registerModel(time));
            BCPropertyScript odd = new BCPropertyScript();
            odd.setValue("odd-registrator", "sideways");
            // The registrator type is read from the key made of the name plus "-registrator", here
            // odd-registrator, whose value sideways is not a known type.
            Exception refused = Assert.ThrowsAny<Exception>(() => INRegistratorFactory<object>.createRegistrator("odd", odd, drawPart));
            Assert.Contains("sideways isn't a known type of registrator", refused.Message);
        }

        [Fact]
        public void PointLightsArePlacedAndPaddedAndTheNearestTakesTheFirstShadowSlot()
        {
            INScene<object> scene = start(new DataSceneInitializer("pointScene")).scene;
            INPointLightCondition<object> points = (INPointLightCondition<object>)scene.getDisplayCondition("point-light");
            // Each light stands one z axis past its frame's origin, its range the frame's diagonal.
            Assert.Equal(new Vector3(0, 0, -2), points.getLight("l1").getLightData().getLightVector());
            Assert.Equal((float)Math.Sqrt(18), points.getLight("l1").getLightData().range);
            Assert.Equal(new Vector3(0, 0, -12), points.getLight("l2").getLightData().getLightVector());
            // The default light has range 500 and, by the vector check below, sits at the origin.
            Assert.Equal(500f, points.getDefaultLight().getLightData().range);

            addObject(scene, "pointEntity");
            tick(3);
            Effect effect = points.getEffect(new BCPropertyScript(DATA + "pointLod")).effect.getEffect();
            // The mesh names l2 then l1; the third slot is padded with the default light.
            Vector4[] vectors = effect.Parameters["pointLightVectors"].GetValueVector4Array(3);
            // Each vector holds the light's position in X, Y, Z and its range in W; slot three is
            // the default light (0, 0, 0, 500).
            Assert.Equal(new[] { new Vector4(0, 0, -12, (float)Math.Sqrt(18)), new Vector4(0, 0, -2, (float)Math.Sqrt(18)), new Vector4(0, 0, 0, 500) }, vectors);
            // l1, nearer the camera at (0, 2, 10), was drawn first on the shadow map, l2 second, the
            // default light not at all.
            Vector4 firstSlot, secondSlot; bool drawn;
            // reset starts the drawer's slot order again, so the next two calls give the first and
            // second shadow slots.
            points.lightDrawerPoint.reset();
            points.lightDrawerPoint.setShadowProjection(INEngine.instance.device, Matrix.Identity, out drawn, out firstSlot);
            points.lightDrawerPoint.setShadowProjection(INEngine.instance.device, Matrix.Identity, out drawn, out secondSlot);
            Assert.NotEqual(firstSlot, secondSlot);
            Vector4[] slots = effect.Parameters["pointProjectionTexCoords"].GetValueVector4Array(3);
            // l1 took the first slot but sits second in the vector order, so the expected slots
            // are secondSlot for l2, firstSlot for l1, and the empty coordinates for the default
            // light.
            Assert.Equal(new[] { secondSlot, firstSlot, points.lightDrawerPoint.getEmptyLightTexCoords() }, slots);
        }
    }
}
