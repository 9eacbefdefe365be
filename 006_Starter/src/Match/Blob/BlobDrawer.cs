/*
 * Renders each blob of a maze as instanced geometry. Each blob has a body mesh, drawn with an
 * animated, lit, environment-mapped effect, and a face mesh that gets its own texture per
 * instance. The static init call builds the single instance, which callers then reach through the
 * instance field. Once per frame, update advances the wave animations. drawBlobs then fills the
 * per-instance feeders from the maze's blobs, draws the faces under an alpha-test render state,
 * and finally draws the bodies. Each blob adds two instances: one at its destination showing the
 * wife face, and one at its current position showing the blob face.
 */
#region Using Statements

using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment;
using SyveVel.Environment.Light;
using SyveVel.Environment.Light.NormalMap;
using SyveVel.Environment.Mesh;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Util.FileSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Dynamic;
using SyveVel.Dynamic.Waves;
using SyveVel.Environment.Camera;
using Starter.Match.Maze;
using Starter.Match.Util;
using SyveVel.Util;
using SyveVel.Util.GlobalInfo;
using SyveVel.Util.RenderStates;

#endregion

namespace Starter.Match.Blob
{
    public class BlobDrawer
    {
        /// <summary>
        /// Stays null until init has run with the graphics device.
        /// </summary>
        public static BlobDrawer instance;

        public static void init(GraphicsDevice device)
        {
            instance = new BlobDrawer(device);
        }

        private BCMesh blob;

        private BCInstancedColorSet instancedColor;
        private BCInstancedTransformFeeder instancedTransforms;
        private BCDisplacementWavesFeeder displacement;
        private BCNormMapScroll normalScroll;
        private BCEffect blobEffect;

        /// <summary>
        /// Its instanceCount decides how many copies of the blob mesh are drawn. drawBlobs resets
        /// it and counts it again on every call.
        /// </summary>
        private BCInstanceManagerVisitor instanceManager = new BCInstanceManagerVisitor();

        private BCMesh face;
        private BCInstancedTransformFeeder instancedTransformsFace;
        private BCInstancedMultiTextureFeeder instancedMultiTextureFace;
        /// <summary>
        /// Counts face instances separately, and drawBlobs raises it in step with the body count
        /// because every body instance has a face.
        /// </summary>
        private BCInstanceManagerVisitor faceInstanceManager = new BCInstanceManagerVisitor();

        /// <summary>
        /// Pushed only around the face draw, so the alpha-greater state does not reach the blob
        /// bodies drawn after it.
        /// </summary>
        private BCRenderStateSetStrategy alphaBlock = new BCAlphaGreaterRenderStrategy();

        private BCEnvMapFeeder envMap;


        private BlobDrawer(GraphicsDevice device)
        {
            #region blob

            // The same device-setter visitor is used again for the face mesh below.
            BCMeshPartVisitor deviceSetter = new BCDeviceSetterVisitor(device);

            blob =
                BCFileSystem.instance.Load<BCMesh>(@"Content/gameAssets/blob");
            blob.visit(deviceSetter);

            // Each feeder hands out a shader function by name. The functions are combined into one
            // dynamic effect, and the feeder objects are registered on that effect so they can
            // supply their values.
            instancedColor = new BCInstancedColorSet(8);
            BCFunction instancedColorSetFunction = instancedColor.getFunction(@"Shader.InstancedColorSet");

            instancedTransforms = new BCInstancedTransformFeeder(8);
            BCFunction instancedTransformNormalFunction =
                    instancedTransforms.getFunction(@"Actuator.InstancedTransformNormal");

            Texture2D displacementWave0 = BCFileSystem.instance.Load<Texture2D>(@"Content/gameAssets/wave0D");
            Texture2D displacementWave1 = BCFileSystem.instance.Load<Texture2D>(@"Content/gameAssets/wave1D");
            // Two wave textures, sampled with point filtering and wrap addressing so they tile,
            // feed the squared displacement function of the blob surface. The update method
            // advances them using elapsed seconds.
            displacement =
                    new BCDisplacementWavesFeeder(displacementWave0, displacementWave1,
                                                  new BCSampler("POINT", "POINT", "POINT", "4", "WRAP", "WRAP",
                                                                "0xffffff"),
                                                  new BCSampler("POINT", "POINT", "POINT", "4", "WRAP", "WRAP",
                                                                "0xffffff"),
                                                  new Vector2(2, 2), 0.1f, 128.0f,
                                                  new Vector2(0.05f, 0.01f),
                                                  new Vector2(0.04f, 0.02f));
            BCFunction displacementWavesFunction =
                    displacement.getFunction(@"Actuator.Waves.DisplacementSquared");


            Texture2D normalWave0 = BCFileSystem.instance.Load<Texture2D>(@"Content/gameAssets/wave0");
            Texture2D normalWave1 = BCFileSystem.instance.Load<Texture2D>(@"Content/gameAssets/wave1");

            // Two normal maps scroll at different velocities and are sampled with linear filtering
            // and wrapping. The two different speeds keep the combined pattern from looking like a
            // single moving texture.
            normalScroll = new BCNormMapScroll(normalWave0,
                                                                     new BCSampler("LINEAR", "LINEAR", "LINEAR", "4",
                                                                                   "WRAP", "WRAP", "0xffffff"),
                                                                     new Vector2(2.5f, 2.5f), normalWave1,
                                                                     new BCSampler("LINEAR", "LINEAR", "LINEAR", "4",
                                                                                   "WRAP", "WRAP", "0xffffff"),
                                                                     new Vector2(2.5f, 2.5f));
            normalScroll.scroll0Velocity = new Vector2(0.5f, 0.1f);
            normalScroll.scroll1Velocity = new Vector2(0.4f, 0.2f);

            normalScroll.inverseNormalAttenuation = 10.0f;
            BCFunction normalsWavesFeederFunction = normalScroll.getFunction(@"Actuator.NormalMapScroll");

            // A single light placed by a translation of (0, -1, 0), with shadows turned off, feeds
            // the pixel direction-light function.
            BCBasicLight lightFeeder = new BCBasicLight();
            lightFeeder.range = 3000;
            lightFeeder.transform = Matrix.CreateTranslation(0, -1, 0);
            lightFeeder.cubAtten = 0;
            lightFeeder.constAtten = 0.2f;
            lightFeeder.linAtten = 0.05f;
            lightFeeder.spotRange = 0.3f;
            lightFeeder.useShadows = false;
            BCFunction lightFunction = lightFeeder.getFunction(@"Shader.Light.Classic.PixelDirectionLight");

            // Built without an environment texture. drawBlobs assigns the caller's cube map before
            // every draw.
            envMap = new BCEnvMapFeeder(null,
                                        new BCSampler("LINEAR", "LINEAR", "LINEAR", "4", "WRAP", "WRAP", "0xffffff"));
            envMap.chaosFactor = 0.1f;
            envMap.mirrorFactor = 0.5f;
            BCFunction envMapFunction = envMap.getFunction(@"Shader.Texture.EnvMap.Basic");

            // The six functions are combined into one effect. Each feeder that provides one of
            // them is then added so it can set that function's parameters when the mesh is drawn.
            blobEffect = new BCDynamicEffect(device, instancedColorSetFunction, instancedTransformNormalFunction,
                                             displacementWavesFunction,
                                             normalsWavesFeederFunction, lightFunction, envMapFunction);
            blobEffect.addFeeder(instancedColor);
            blobEffect.addFeeder(instancedTransforms);
            blobEffect.addFeeder(displacement);
            blobEffect.addFeeder(normalScroll);
            blobEffect.addFeeder(lightFeeder);
            blobEffect.addFeeder(envMap);

            // Gives every part of the blob mesh the composed effect.
            BCMeshPartVisitor effectSetter = new BCEffectSetterVisitor(this.blobEffect);
            blob.visit(effectSetter);

            #endregion

            #region Face

            face =
                BCFileSystem.instance.Load<BCMesh>(@"Content/gameAssets/blobFace");
            face.visit(deviceSetter);

            // A constant white colour shared by all faces, so only the texture differs from one
            // face instance to the next.
            BCColorSet colorSet = new BCColorSet(Color.White);

            BCFunction colorFunction = colorSet.getFunction(@"Shader.ColorSet");

            instancedTransformsFace = new BCInstancedTransformFeeder(8);
            BCFunction transformFunction =
                    instancedTransforms.getFunction(@"Actuator.InstancedTransform");

            // Holds one texture per face instance. drawBlobs adds the textures in the same order
            // as the face transforms.
            instancedMultiTextureFace = new BCInstancedMultiTextureFeeder(
                    BCSampler.DEFAULT, BCSampler.DEFAULT, BCSampler.DEFAULT, BCSampler.DEFAULT, BCSampler.DEFAULT, BCSampler.DEFAULT,
                    BCSampler.DEFAULT, BCSampler.DEFAULT);

            BCFunction instancedMultiTextureFunction =
                    this.instancedMultiTextureFace.getFunction("Shader.Texture.Multi.Instanced");

            BCEffect faceEffect = new BCDynamicEffect(device, colorFunction, transformFunction,
                                                  instancedMultiTextureFunction);
            faceEffect.addFeeder(colorSet);
            faceEffect.addFeeder(this.instancedTransformsFace);
            faceEffect.addFeeder(this.instancedMultiTextureFace);

            effectSetter = new BCEffectSetterVisitor(faceEffect);
            face.visit(effectSetter);

            #endregion

        }

        public void update(GameTime gameTime)
        {
            // The displacement feeder takes elapsed seconds, while the normal scroll takes the
            // GameTime itself.
            this.displacement.update((float) gameTime.ElapsedGameTime.TotalSeconds);
            this.normalScroll.update(gameTime);
        }

        public void drawBlobs(LogicMaze maze, TextureCube environment,
                              GameTime gameTime, GraphicsDevice device, 
                              Matrix mazeTransform, BCCamera camera)
        {
            // Has to be set here because the feeder was created with no environment.
            this.envMap.environment = environment;

            // Both counts restart at zero on every call and grow by two per blob in the loop
            // below.
            this.instanceManager.instanceCount = 0;
            this.faceInstanceManager.instanceCount = 0;

            
            // The iterator is borrowed from the maze and handed back with pushBlobsIterator once
            // the loop ends.
            BCPooledListIterator<LogicBlob> blobIterator = maze.popBlobsIterator();

            while (!blobIterator.hasEnded())
            {
                this.instanceManager.instanceCount += 2;
                this.faceInstanceManager.instanceCount += 2;

                // This is the first instance of the pair: the destination, facing the camera, with
                // the wife face. Colour, body transform, face transform and face texture are added
                // in step, so entry i in each feeder describes the same instance.
                Matrix transform = TransformsUtil.getFacingTransform(blobIterator.getValue().getDestination(), mazeTransform, camera);

                instancedColor.addColor(blobIterator.getValue().getColor());
                instancedTransforms.addTransform(transform);
                instancedTransformsFace.addTransform(transform);
                instancedMultiTextureFace.addTexture(blobIterator.getValue().getWifeFace());

                // This is the second instance: the blob at its current position, with the same
                // colour and the blob face. With three blobs, both counts reach six.
                transform = TransformsUtil.getFacingTransform(blobIterator.getValue().getPosition(), mazeTransform,
                                                              camera);
                instancedColor.addColor(blobIterator.getValue().getColor());
                instancedTransforms.addTransform(transform);
                instancedTransformsFace.addTransform(transform);
                instancedMultiTextureFace.addTexture(blobIterator.getValue().getBlobFace());

                blobIterator.next();
            }

            maze.pushBlobsIterator(blobIterator);

            // Global matrix slot 0 is set to identity, since the per-instance transforms added
            // above carry the placement.
            BCGlobalInfo.instance.setMatrix(0, Matrix.Identity);

            // The faces are drawn first. The alpha-greater state is pushed just for them and
            // popped right after, before the bodies draw with their own effect.
            this.face.visit(this.faceInstanceManager);
            this.alphaBlock.push(device);
            this.face.Draw(gameTime);
            this.alphaBlock.pop(device);


            this.blob.visit(this.instanceManager);
            this.blob.Draw(gameTime);
        }
    }
}
