/*
 * A pickup placed at a maze node. Once its cooldown has run out, it gives a random powerup to the
 * first blob found close enough, then hides itself for cooldownTime seconds. update advances the
 * timer, derives the draw scale from it and scans the maze's pooled blob iterator, which has to be
 * pushed back after every pop. getDrawData combines that scale, a slow spin and a camera-facing
 * transform into the matrix used to draw the animated model.
 */
using System;
using System.Linq;
using Starter.Match.Maze;
using SyveVel.Util.Sort.Graph;
using SyveVel.Environment.Animation;
using SyveVel.Environment.Camera;
using Microsoft.Xna.Framework;
using SyveVel.Util;
using Starter.Match.Blob;
using Starter.Match.Items.Powerups;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Starter.Match.Util;

namespace Starter.Match.Items
{
    public class Item
    {
        /// <summary>
        /// Compared against DistanceSquared, so this is a squared distance: a blob picks the item
        /// up when it is closer than about 2.24 units (the square root of 5).
        /// </summary>
        private const float ITEM_AQUIRE_DISTANCE = 5;

        private int node;
        private Vector3 position;
        private float cooldownTime;
        /// <summary>
        /// Seconds since the item last reappeared; any value above 1 means it can be picked up. It
        /// starts at 1, so a new item is already full size and can be picked up on its first update
        /// with nonzero elapsed time.
        /// </summary>
        private float cooldownTimeWait;

        private LogicMaze maze;

        private BCAnimationController controller;
        
        private float currentScale;

        public Item(int node, Vector3 position, float cooldownTime, LogicMaze maze, BCAnimationBase animation, int itemBoneCount)
        {
            this.node = node;
            this.position = position;
            this.cooldownTime = cooldownTime;
            this.cooldownTimeWait = 1;
            
            this.maze = maze;

            BCAddSequenceListener sequence = new BCAddSequenceListener();
            sequence.setNextAnimation(null, animation);

            this.controller = new BCAnimationController(itemBoneCount, BCAnimationController.SUPPORTED_POSES, BCAnimationController.SUPPORTED_MATRIXES, 1);
            this.controller.addSingle(animation, sequence, 0);
        }

        public int getNode()
        {
            return node;
        }

        public Vector3 getPosition()
        {
            return position;
        }

        public void update(GameTime gameTime)
        {
            cooldownTimeWait += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Scale follows the timer clamped to 0..1. For example, after a pickup with
            // cooldownTime 3 the timer is -3, so the item stays invisible for 3 seconds and then
            // grows from 0 to full size over the next second.
            currentScale = Math.Max(Math.Min(cooldownTimeWait, 1), 0);
            if (cooldownTimeWait > 1)
            {
                // Test for blobs
                BCPooledListIterator<LogicBlob> blobIt = maze.popBlobsIterator();
                while(!blobIt.hasEnded())
                {
                    // Test for picking it up
                    if (Vector3.DistanceSquared(blobIt.getValue().getPosition(), position) < ITEM_AQUIRE_DISTANCE)
                    {
                        // Apply whatever it is
                        blobIt.getValue().setPowerup(PowerupRepository.instance.getRandomPowerup());

                        // Play some animation
                        blobIt.getValue().setBlobAnimation("evilHappy", 0);
                        blobIt.getValue().setWifeAnimation("wife_happy", 0);

                        // Hide item
                        cooldownTimeWait = -cooldownTime;

                        // Play pickup sound
                        ItemsDrawer.instance.playPickupSound(gameTime);

                        // Only one blob can take the item per pickup.
                        break;
                    }
                    blobIt.next();
                }
                // The iterator goes back to the maze even after the early break, so the maze's
                // pool gets it back every time.
                maze.pushBlobsIterator(blobIt);
            }

            controller.update(gameTime.TotalGameTime.TotalSeconds);
        }

        public void getDrawData(GameTime gameTime, BCCamera camera, Matrix mazeTransform, out Matrix transform, out BCAnimationController controller)
        {
            // Applied in order: scale first, then a spin about Y of a quarter radian per second,
            // then the transform that places the item at its position facing the camera.
            transform = Matrix.CreateScale(currentScale) * Matrix.CreateRotationY((float)gameTime.TotalGameTime.TotalSeconds / 4) * TransformsUtil.getFacingTransform(position, mazeTransform, camera);
            controller = this.controller;
        }
    }
}
