/*
 * Draws every homing powerup of one kind as a single instanced skinned mesh, plus two particle
 * systems: one for trails and one for explosions. The mesh, its dynamic effect and both particle
 * systems are built once in the constructor, which needs CommonHomingAnimationHolder to be
 * initialised. Each frame, callers queue each visible powerup with addInstance and each detonation
 * with addExplosion, then call draw once. draw renders the queued instances, turns the queued
 * trails and explosions into particles, and resets both initializers. onActivated passes the
 * viewport size to the particles' distance-based sizing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Environment.Mesh;
using SyveVel.Util.FileSystem;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Animation;
using SyveVel.Dynamic.Skinned;
using Starter.Match.Maze;
using SyveVel.Dynamic;
using SyveVel.Environment;
using SyveVel.Effects;
using SyveVel.Environment.Light;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Environment.Particles;
using SyveVel.Environment.Particles.Parts;
using SyveVel.Util.RenderStates;

namespace Starter.Match.Items.Homing
{
    public class HomingPowerupDrawer
    {
        /// <summary>
        /// Capacity given to both instancing feeders, for transforms and for skinning controllers.
        /// </summary>
        private const int POWERUPS_BUFFER_SIZE = 20;

        /// <summary>
        /// Trail emission rate for each queued trace. For example, 3 powerups give 30 particles per
        /// second, which is 0.5 per frame at 60 fps; getTraceParticleCount carries the fraction
        /// forward.
        /// </summary>
        private const int TRACE_PARTICLES_PER_POWERUP_PER_SECOND = 10;
        /// <summary>
        /// Each explosion queued since the last draw emits this many particles at once.
        /// </summary>
        private const int PARTICLES_PER_EXPLOSION = 25;

        private BCMesh mesh;
        private BCInstanceManagerVisitor instancesManager = new BCInstanceManagerVisitor();
        private BCInstancedSkinnedMeshTextureFeeder instancedSkinning;
        private BCInstancedTransformFeeder instancedTransforms;

        private BCParticleSystem traceParticleSystem;
        private TraceParticleInitializer tracesInitializer;
        /// <summary>
        /// Holds the fractional trail particles left over between frames, so low rates still emit
        /// particles over time.
        /// </summary>
        private float accumulatedTraceParticlesInUpdate;

        private BCParticleSystem explosionParticleSystem;
        private ExplosionParticleInitializer explosionsInitializer;
        private BCParticleDistanceResizePart resizeDistance;

        public HomingPowerupSounds sounds;

        public Game1 game;

        public HomingPowerupDrawer(Game1 game, GraphicsDevice device, string meshFile, string textureFile,
                                        string particleTextureFile, string explosionSound)
        {
            this.game = game;

            mesh = BCFileSystem.instance.Load<BCMesh>(meshFile);

            //Set Device
            BCDeviceSetterVisitor deviceSetterMeshVisitor = new BCDeviceSetterVisitor(device);
            mesh.visit(deviceSetterMeshVisitor);

            //Set texture
            BCTextureVisitor textureMeshVisitor = new BCTextureVisitor("tex",
                                new BCMemoryTextureStrategy(BCFileSystem.instance.Load<Texture2D>(textureFile)));
            mesh.visit(textureMeshVisitor);

            //Set skeletal animation
            instancedSkinning = new BCInstancedSkinnedMeshTextureFeeder(POWERUPS_BUFFER_SIZE);
            instancedSkinning.setAnimationSet(CommonHomingAnimationHolder.instance.getCommonAnimationSet());
            BCFunction skeletalFunction = instancedSkinning.getFunction(BCSkinnedMeshTextureFeeder.INSTANCED_SKINNING_MESH_PROGRAM);

            //Set position
            instancedTransforms = new BCInstancedTransformFeeder(POWERUPS_BUFFER_SIZE);
            BCFunction instancedTransformFunction = instancedTransforms.getFunction(BCInstancedTransformFeeder.INSTANCED_TRANSFORM);

            //Set black color
            BCColorSet colorSet = new BCColorSet(new Color(0, 0, 0, 128));
            BCFunction colorSetFunction = colorSet.getFunction(BCColorSet.NAME);

            //Set ambient light
            BCAmbientLight ambientLight = new BCAmbientLight();
            BCFunction ambientLightFunction = ambientLight.getFunction(BCAmbientLight.NAME);

            //Set lightning
            BCBasicLight pixelLight = new BCBasicLight();
            // Constant attenuation 1 with linear and cubic attenuation at 0 keeps the light's
            // strength the same at any distance within the range.
            pixelLight.range = 10000;
            pixelLight.transform = Matrix.CreateTranslation(LogicMaze.LIGHT_DIRECTION);
            pixelLight.cubAtten = 0;
            pixelLight.constAtten = 1;
            pixelLight.linAtten = 0;
            pixelLight.useShadows = false;

            BCFunction pixelLightFunction = pixelLight.getFunction(BCBasicLight.CLASSIC_PIXEL_DIRECTION_LIGHT_FUNCTION);

            //texture
            BCTextureFeeder feeder = new BCTextureFeeder();
            feeder.addSampler("tex", BCSampler.DEFAULT);
            BCFunction textureFunction = feeder.getFunction(BCTextureFeeder.NAME);

            //Effect creation
            BCDynamicEffect effect = new BCDynamicEffect(device, skeletalFunction,
                                                                instancedTransformFunction, colorSetFunction,
                                                                ambientLightFunction, pixelLightFunction, textureFunction);

            effect.addFeeder(instancedSkinning);
            effect.addFeeder(instancedTransforms);
            effect.addFeeder(colorSet);
            effect.addFeeder(ambientLight);
            effect.addFeeder(pixelLight);
            effect.addFeeder(feeder);

            //configure effect
            BCEffectSetterVisitor setEffect = new BCEffectSetterVisitor(effect);
            mesh.visit(setEffect);

            //Explosions
            BCMemoryTextureStrategy particleTexture = new BCMemoryTextureStrategy(BCFileSystem.instance.Load<Texture2D>(particleTextureFile));
            // A single sampler shared by the trail and explosion effects.
            BCSampler spriteSampler = new BCSampler("LINEAR", "LINEAR", "POINT", "4", "CLAMP", "CLAMP", "0xffffffff");

            //traces
            tracesInitializer = new TraceParticleInitializer();
            // The trail and explosion systems share the particle texture, a capacity of 2000 and
            // additive alpha rendering; they differ only in their initializer and resize part.
            traceParticleSystem = new BCParticleSystem(device, particleTexture, 0, null,
                                                            2000, 0.001f, BCParticleSystem.BASE_EFFECT_FUNCTION,
                                                            tracesInitializer, new BCAdditiveAlphaRenderStrategy());

            BCParticleAccelerationPart accelerationPart = new BCParticleAccelerationPart("Particles.Parts.Acceleration", new Vector4());
            BCParticlePow2ResizePart resizePart = new BCParticlePow2ResizePart("Particles.Parts.ParticlePow2Resize", 10);
            // This distance-resize part is shared by both systems, so the viewport height set in
            // onActivated applies to trails and explosions alike.
            resizeDistance = new BCParticleDistanceResizePart("Particles.Parts.DistanceResize", 0);
            resizeDistance.constantDecimator = 250;
            resizeDistance.linearDecimator = 1;
            BCParticleFade fadePart = new BCParticleFade("Particles.Parts.Fade");

            traceParticleSystem.initEffect(device, "Shader.Texture.Sprite",
                                            spriteSampler, accelerationPart, resizePart, resizeDistance, fadePart);

            //explosions
            explosionsInitializer = new ExplosionParticleInitializer();
            explosionParticleSystem = new BCParticleSystem(device, particleTexture, 0, null,
                                                            2000, 0.001f, BCParticleSystem.BASE_EFFECT_FUNCTION,
                                                            explosionsInitializer, new BCAdditiveAlphaRenderStrategy());

            // Explosion particles use a resize value of 20 where trails use 10; the acceleration,
            // distance and fade parts are shared.
            BCParticlePow2ResizePart bigResizePart = new BCParticlePow2ResizePart("Particles.Parts.ParticlePow2Resize", 20);

            explosionParticleSystem.initEffect(device, "Shader.Texture.Sprite",
                                            spriteSampler, accelerationPart, bigResizePart, resizeDistance, fadePart);

            sounds = new HomingPowerupSounds(explosionSound);

        }

        public void onActivated(Viewport viewport)
        {
            // Stores the smaller viewport dimension as the height, for example 720 for a 1280x720
            // viewport.
            resizeDistance.viewPortHeight = Math.Min(viewport.Width, viewport.Height);
        }

        /// <summary>
        /// Builds one controller per powerup, sized to the mesh's skeleton bone count, that starts
        /// the shared "move" animation; the listener is given the same animation to follow.
        /// </summary>
        public BCAnimationController createAnimationController()
        {
            BCAddSequenceListener addSequenceListener = new BCAddSequenceListener();

            addSequenceListener.setNextAnimation(null, CommonHomingAnimationHolder.instance.getCommonAnimation());

            BCAnimationController controller = new BCAnimationController(mesh.skeleton.boneCount, BCAnimationController.SUPPORTED_POSES, BCAnimationController.SUPPORTED_MATRIXES, 1);

            controller.addSingle(CommonHomingAnimationHolder.instance.getCommonAnimation(), addSequenceListener, 0);

            return controller;
        }

        /// <summary>
        /// Call once for each visible powerup per frame, before draw. The transform and controller
        /// go to the instancing feeders, and the two positions describe this frame's trail segment.
        /// </summary>
        public void addInstance(Matrix transform, Vector3 currentPosition, Vector3 lastPosition, BCAnimationController controller)
        {
            instancesManager.instanceCount++;

            instancedTransforms.addTransform(transform);
            instancedSkinning.addController(controller);

            tracesInitializer.addTrace(currentPosition, lastPosition);
        }

        public void addExplosion(Vector3 position)
        {
            explosionsInitializer.addExplosion(position);
        }

        /// <summary>
        /// Emission is the number of queued traces times 10 per second, multiplied by the frame
        /// time. For example, 2 traces at 1/60 s give 0.333: the whole part, 0, is emitted and
        /// 0.333 is added to the accumulator. After about three frames the accumulator exceeds 1
        /// and one extra particle is emitted.
        /// </summary>
        private int getTraceParticleCount(GameTime gameTime)
        {
            float numParticlesTime = tracesInitializer.count() * TRACE_PARTICLES_PER_POWERUP_PER_SECOND;
            float numParticles = numParticlesTime * (float)gameTime.ElapsedGameTime.TotalSeconds;
            int numToAdd = (int)numParticles;
            numParticles -= numToAdd;
            accumulatedTraceParticlesInUpdate += numParticles;
            // At most one carried particle is released per call, and it is taken out of the
            // accumulator.
            if (accumulatedTraceParticlesInUpdate > 1)
            {
                numToAdd++;
                accumulatedTraceParticlesInUpdate -= 1;
            }

            return numToAdd;
        }

        private int getExplosionParticleCount()
        {
            return explosionsInitializer.count() * PARTICLES_PER_EXPLOSION;
        }

        /// <summary>
        /// The mesh is drawn first, after the instance manager has applied the instance count. Each
        /// particle system then takes its initializer's queued data and clears it afterwards, so
        /// traces and explosions queued before this call are used in this call only.
        /// </summary>
        public virtual void draw(GameTime gameTime, Matrix mazeTransform)
        {
            //skeletal powerups
            mesh.visit(instancesManager);
            mesh.Draw(gameTime);

            //particles
            float total = (float)gameTime.TotalGameTime.TotalSeconds;

            traceParticleSystem.transform = mazeTransform;
            // Particles are added and updated using the total game time in seconds, then drawn in
            // maze space through mazeTransform.
            traceParticleSystem.addParticles(getTraceParticleCount(gameTime), total);
            traceParticleSystem.update(total);
            traceParticleSystem.Draw(gameTime);
            // Clearing the traces here means the next frame's trail particles come only from
            // addInstance calls made after this draw.
            tracesInitializer.reset();

            explosionParticleSystem.transform = mazeTransform;
            explosionParticleSystem.addParticles(getExplosionParticleCount(), total);
            explosionParticleSystem.update(total);
            explosionParticleSystem.Draw(gameTime);
            explosionsInitializer.reset();
        }
    }
}
