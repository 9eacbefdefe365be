/*
 * Draws every maze item as an instance of one skinned, textured gift mesh in a single draw. The
 * private constructor loads the mesh, its animation set and its texture, and builds a dynamic
 * effect from skinning, instanced transform, color, ambient light, directional light and texture
 * functions; init must run before instance is read. Each draw returns last frame's entries to the
 * pool, asks every maze item for its transform and animation controller, and inserts it into a
 * list kept in far-to-near order from the camera. That list then fills the skinning and transform
 * feeders in order, and the mesh is drawn once inside transparency render states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Mesh;
using SyveVel.Environment;
using SyveVel.Environment.Light;
using SyveVel.Environment.Camera;
using SyveVel.Dynamic;
using SyveVel.Dynamic.Skinned;
using SyveVel.Environment.Animation;
using SyveVel.Util;
using SyveVel.Util.GlobalInfo;
using SyveVel.Effects;
using SyveVel.Effects.Composer;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Texture.Feeder;
using SyveVel.Util.RenderStates;
using Starter.Match.Players;
using SyveVel.Audio.SoundEffectImpl;
using Starter.Match.Maze;
using SyveVel.Util.FileSystem;

namespace Starter.Match.Items
{
    public class ItemsDrawer
    {
        /// <summary>
        /// Buffer size given to both the skinning feeder and the transform feeder.
        /// </summary>
        private const int ITEM_BUFFER_SIZE = 20;

        private BCMesh itemsMesh;
        private BCInstancedSkinnedMeshTextureFeeder instancedSkinning;
        private BCInstancedTransformFeeder instancedTransforms;

        /// <summary>
        /// Read from the gift skeleton and exposed through getItemBoneCount.
        /// </summary>
        private int itemBoneCount;
        private BCAnimationBase defaultAnimation;

        /// <summary>
        /// Its instanceCount is reset and recounted on each draw, then applied by visiting the
        /// mesh.
        /// </summary>
        private BCInstanceManagerVisitor instancesManager = new BCInstanceManagerVisitor();

        // Transparency rendering states
        private BCTransparencyRenderStrategy transparency = new BCTransparencyRenderStrategy(false);

        //All gifts in screen to be drawn
        private class DrawData 
        {
            /// <summary>
            /// Squared camera distance, used only to order entries; squaring keeps the same order
            /// without a square root.
            /// </summary>
            public float currentDistance;
            public Matrix transform;
            public BCAnimationController controller;
        }
        /// <summary>
        /// Entries are pushed back in clearItems and popped again in registerGift, so frames reuse
        /// DrawData objects.
        /// </summary>
        private BCObjectPool<DrawData> drawDataPool = new BCObjectPool<DrawData>(createDrawData);
        /// <summary>
        /// Sorted by descending currentDistance, so the farthest gift comes first.
        /// </summary>
        private BCPooledLinkedList<DrawData> orderedGifts = new BCPooledLinkedList<DrawData>();

        /// <summary>
        /// Stays null until init is called.
        /// </summary>
        public static ItemsDrawer instance;
        public static void init(GraphicsDevice device, Game1 game)
        {
            instance = new ItemsDrawer(device, game);
        }

        private ItemsDrawer(GraphicsDevice device, Game1 game)
        {
            //Animations
            BCAnimationSetBase giftAnimations = BCFileSystem.instance.Load<BCAnimationSetBase>("Content/gameAssets/Items/giftAnim");
            // The "move" entry of the loaded set is the animation handed out by
            // getDefaultAnimation.
            this.defaultAnimation = BCGeneralUtil.getValues(giftAnimations.animations, "move");

            itemsMesh = BCFileSystem.instance.Load<BCMesh>("Content/gameAssets/Items/gift");

            BCDeviceSetterVisitor deviceVisitor = new BCDeviceSetterVisitor(device);
            this.itemsMesh.visit(deviceVisitor);

            this.itemBoneCount = this.itemsMesh.skeleton.boneCount;
            // The "tex" name matches the sampler that texFeeder registers below.
            this.itemsMesh.visit(new BCTextureVisitor("tex", new BCMemoryTextureStrategy(BCFileSystem.instance.Load<Texture2D>("Content/gameAssets/Items/giftTexture"))));

            this.instancedSkinning = new BCInstancedSkinnedMeshTextureFeeder(ITEM_BUFFER_SIZE);
            // The feeder needs the animation set to turn each controller into bone data.
            this.instancedSkinning.setAnimationSet(giftAnimations);

            BCFunction skinningFunc = this.instancedSkinning.getFunction("Actuator.Skinned.SkinnedMeshTexturedInstanced");

            this.instancedTransforms = new BCInstancedTransformFeeder(ITEM_BUFFER_SIZE);
            BCFunction instancedTransformFunc = this.instancedTransforms.getFunction("Actuator.InstancedTransform");

            //Color set
            BCColorSet colorSet = new BCColorSet(new Color((byte)0, (byte)0, (byte)0, (byte)128));
            // Black with alpha 128.
            BCFunction colorSetFunc = colorSet.getFunction("Shader.ColorSet");

            //Ambient light
            BCAmbientLight ambientLight = new BCAmbientLight();
            BCFunction ambientLightFunc = ambientLight.getFunction("Shader.Light.Ambient");

            //Direction light
            BCBasicLight light0 = new BCBasicLight();
            light0.range = 10000;
            // The maze's light direction is stored as the light's translation.
            light0.transform = Matrix.CreateTranslation(LogicMaze.LIGHT_DIRECTION);
            light0.cubAtten = 0.0f;
            // With constant attenuation 1 and linear and cubic at 0, the light does not fade with
            // distance inside its 10000 range.
            light0.constAtten = 1.0f;
            light0.linAtten = 0.0f;
            light0.useShadows = false;

            BCFunction light0Func = light0.getFunction("Shader.Light.Classic.PixelDirectionLight");

            //Texturing
            BCTextureFeeder texFeeder = new BCTextureFeeder();
            texFeeder.addSampler("tex", BCSampler.DEFAULT);
            BCFunction textureFunc = texFeeder.getFunction("Shader.Texture.Texture");

            // Each object whose function is composed here is also added as a feeder, so its
            // parameters reach the effect.
            BCDynamicEffect instancedEffect = new BCDynamicEffect(device, skinningFunc, instancedTransformFunc, colorSetFunc, ambientLightFunc, light0Func, textureFunc);
            instancedEffect.addFeeder(this.instancedSkinning);
            instancedEffect.addFeeder(this.instancedTransforms);
            instancedEffect.addFeeder(colorSet);
            instancedEffect.addFeeder(ambientLight);
            instancedEffect.addFeeder(light0);
            instancedEffect.addFeeder(texFeeder);

            BCEffectSetterVisitor effectSetterVisitor = new BCEffectSetterVisitor(instancedEffect);
            this.itemsMesh.visit(effectSetterVisitor);
            this.game = game;
            this.pickupSound = new BCSound_SE(0, new BCSoundEffectWrapper("Content/gameAssets/Items/powerup_pickup"), 2, false);
        }

        private Game1 game;
        private BCSound_SE pickupSound;
        public void playPickupSound(GameTime gameTime)
        {
            // The effects volume is divided by ten, so a setting of 5 plays at 0.5.
            this.pickupSound.play(gameTime, this.game.getEffectsVolume() / 10.0f);
        }

        public int getItemBoneCount()
        {
            return this.itemBoneCount;
        }

        public BCAnimationBase getDefaultAnimation()
        {
            return this.defaultAnimation;
        }

        private static DrawData createDrawData()
        {
            return new DrawData();
        }

        /// <summary>
        /// Removes nodes from the front until the list is empty, returning each DrawData to the
        /// pool before its node is dropped.
        /// </summary>
        private void clearItems()
        {
            while (this.orderedGifts.Count() > 0)
            {
                LinkedListNode<DrawData> node = this.orderedGifts.First();
                this.drawDataPool.push(node.Value);
                this.orderedGifts.Remove(node);
            }
        }

        /// <summary>
        /// Finds the first entry nearer than the new gift and inserts before it, or appends at the
        /// end. Example: distances 9, 4, 1 and a new 5 stops at 4, giving 9, 5, 4, 1. An equal
        /// distance goes after the entries already there. The position is moved into world space by
        /// mazeTransform before it is compared with the camera.
        /// </summary>
        private void registerGift(Matrix mazeTransform, Vector3 position, Matrix transform, BCAnimationController controller, BCCamera camera)
        {
            float currentDistance =
              Vector3.DistanceSquared(camera.getPosition(), Vector3.Transform(position, mazeTransform));

            LinkedListNode<DrawData> node;
            for (node = this.orderedGifts.First(); node != null; node = node.Next)
            {
                if (node.Value.currentDistance < currentDistance)
                    break;
            }

            DrawData newDrawData = this.drawDataPool.pop();
            newDrawData.currentDistance = currentDistance;
            newDrawData.transform = transform;
            newDrawData.controller = controller;

            if (node != null)
            {
                this.orderedGifts.AddBefore(node, newDrawData);
            }
            else
            {
                this.orderedGifts.AddLast(newDrawData);
            }
        }

        public void draw(LogicMaze maze, GameTime gameTime, GraphicsDevice device, Matrix mazeTransform, BCCamera camera)
        {
            // Counted up again below, once per registered gift.
            this.instancesManager.instanceCount = 0;

            clearItems();
            // The popped iterator must be pushed back once the walk ends.
            BCPooledListIterator<Item> it = maze.popItemsIterator();
            while (!it.hasEnded())
            {
                Matrix transform;
                BCAnimationController controller;
                it.getValue().getDrawData(gameTime,camera,mazeTransform,out transform,out controller);
                
                registerGift(mazeTransform, it.getValue().getPosition(), transform, controller, camera);

                it.next();
            }
            maze.pushItemsIterator(it);

            // Feeding from far to near gives back-to-front drawing, which blended transparency
            // needs to composite correctly.
            for (LinkedListNode<DrawData> node = this.orderedGifts.First(); node != null; node = node.Next)
            {
                // Kept equal to the number of controllers and transforms added in this loop.
                this.instancesManager.instanceCount++;

                this.instancedSkinning.addController(node.Value.controller);
                this.instancedTransforms.addTransform(node.Value.transform);
            }

            // Set items transform
            BCGlobalInfo.instance.setMatrix(0, Matrix.Identity);

            // Visit items
            this.itemsMesh.visit(this.instancesManager);

            // Draw items
            this.transparency.push(device);
            // One draw call renders every instance fed above.
            this.itemsMesh.Draw(gameTime);
            this.transparency.pop(device);
        }
    }
}
