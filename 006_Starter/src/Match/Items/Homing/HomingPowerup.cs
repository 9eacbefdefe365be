/*
 * A pooled projectile that travels through the maze graph toward a victim's blob and applies an
 * effect on contact. reset arms it with its owner, target, power, speed and lifetime, and takes a
 * movement sound from the drawer's sounds. update, called each frame, steers and moves it along
 * the graph, and returns false once it has expired or hit, after giving the sound back. Subclasses
 * supply the effect through onCollision. registerForDraw hands the drawer the positions recorded
 * by the last update, and recycle returns the object to the pool set by setRecyclePool.
 */
using SyveVel.Environment.Animation;
using SyveVel.Environment.Camera;
using SyveVel.Environment.Light;
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Starter.Match.Maze;
using Starter.Match.Players;
using Starter.Match.Util;
using System;

namespace Starter.Match.Items.Homing
{
    public abstract class HomingPowerup : MovingObject
    {
        private Player executer;
        private Player victim;
        private int power;

        private float speed;
        /// <summary>
        /// Squared once here so the per-frame hit test compares squared distances without a square
        /// root; a distance of 5 gives 25.
        /// </summary>
        private float collisionDistanceSQ;

        private HomingPowerupDrawer drawer;
        private BCAnimationController controller;

        private BCObjectPool<HomingPowerup> pool;
        /// <summary>
        /// Seconds until the powerup expires without hitting anything.
        /// </summary>
        private float timeLeft;

        private Vector3 currentDrawPosition;
        private Vector3 lastDrawPosition;

        /// <summary>
        /// Taken from the drawer's sounds in reset and pushed back on each path where update
        /// returns false; null when none was given or after it has been returned.
        /// </summary>
        private SoundEffectInstance moveSound;

        protected HomingPowerup(float collisionDistance, HomingPowerupDrawer drawer)
        {
            this.collisionDistanceSQ = collisionDistance * collisionDistance;
            this.drawer = drawer;
            controller = drawer.createAnimationController();
        }

        public void reset(LogicMaze maze, int necessaryNode_1, int necessaryNode_2, 
            Vector3 initialPosition, Player executer, Player victim, int power, 
            float speed, float aliveTime)
        {
            this.speed = speed;
            this.executer = executer;
            this.victim = victim;
            this.power = power;
            timeLeft = aliveTime;

            moveSound = drawer.sounds.popSound();

            // Passes the maze, the two nodes and the start position, with the victim, on to the
            // inherited reset overload.
            reset(maze, necessaryNode_1, necessaryNode_2, initialPosition, victim);
        }

        public bool update(GameTime gameTime)
        {
            timeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (timeLeft < 0)
            {
                if (moveSound != null)
                {
                    drawer.sounds.pushSound(moveSound);
                    moveSound = null;
                }
                return false;
            }

            // Because this test returns first, the vector to the victim that is normalised below
            // is not zero whenever the collision distance is above zero.
            if (Vector3.DistanceSquared(victim.getBlob().getPosition(), position) < collisionDistanceSQ)
            {
                onCollision(executer, victim, power);
                drawer.sounds.playExplosionSound(gameTime);
                if (moveSound != null)
                {
                    drawer.sounds.pushSound(moveSound);
                    moveSound = null;
                }
                return false;
            }

            // Compares the powerup's current edge endpoints with the victim's to choose how to
            // steer.
            bool sameConnection_source = false;
            if (currentStartNode == victim.getBlob().getCurrentStartNode() || 
                currentStartNode == victim.getBlob().getCurrentEndNode())
                sameConnection_source = true;

            bool sameConnection_destination = false;
            if (currentEndNode == victim.getBlob().getCurrentStartNode() || 
                currentEndNode == victim.getBlob().getCurrentEndNode())
                sameConnection_destination = true;

            Vector3 dir_up = victim.getBlob().getPosition() - position;
            dir_up.Normalize();

            Vector3 trueDir;
            // Sharing both endpoints means both are on the same edge, so it heads straight for the
            // victim.
            if (sameConnection_source && sameConnection_destination)
            {
                trueDir = dir_up;
            }
            else if (sameConnection_source || sameConnection_destination)
            {
                Vector3 position_help;
                Vector3 position_other;
                // position_other is the shared node the powerup moves toward along its edge;
                // position_help is the node at the other end.
                if (sameConnection_destination)
                {
                    position_help = maze.mazeGraph.getNode(this.currentStartNode).getData().position;
                    position_other = maze.mazeGraph.getNode(this.currentEndNode).getData().position;
                }
                else
                {
                    position_help = maze.mazeGraph.getNode(this.currentEndNode).getData().position;
                    position_other = maze.mazeGraph.getNode(this.currentStartNode).getData().position;
                }

                // alpha is the fraction of the edge still to cover. On a 10-unit edge with 8 units
                // left it is 0.8, giving 80% edge direction and 20% direct direction, so the pull
                // toward the victim grows as the shared node nears.
                float alpha = Vector3.Distance(position, position_other) / Vector3.Distance(position_help, position_other);
                alpha = Math.Max(alpha, 0.15f); //To keep at least some motion towards the initial node of the connection

                Vector3 dir_towards = position_other - position_help;
                dir_towards.Normalize();

                trueDir = dir_towards * alpha + dir_up * (1 - alpha);
                trueDir.Normalize();
            }
            else
            {
                // With no shared node, the inherited calculateDirection chooses the route.
                trueDir = calculateDirection();
            }

            Vector3 movement = trueDir * speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Recorded before and after moving so the drawer receives both positions of this step.
            lastDrawPosition = position;

            bool moved = moveInGraph(movement);

            // The loop sound only plays while the powerup actually moves, and pauses when
            // moveInGraph reports no movement.
            if (moveSound != null)
            {
                if (moved)
                {
                    if (moveSound.State != SoundState.Playing)
                    {
                        // Scaled by a tenth to fit the XNA volume range of 0 to 1.
                        moveSound.Volume = drawer.game.getEffectsVolume() / 10.0f;
                        moveSound.Play();
                    } 
                } else if (moveSound.State == SoundState.Playing)
                {
                    moveSound.Pause();
                }
            }

            currentDrawPosition = position;

            // Fed total elapsed seconds, not the frame delta.
            controller.update(gameTime.TotalGameTime.TotalSeconds);

            return true;
        }

        public abstract void onCollision(Player executer, Player victim, int power);

        public void setRecyclePool(BCObjectPool<HomingPowerup> pool)
        {
            this.pool = pool;
        }

        /// <summary>
        /// Requires setRecyclePool to have been called; getPowerup in the factory does this.
        /// </summary>
        public void recycle()
        {
            pool.push(this);
        }

        public void registerForDraw(Matrix mazeTransform, BCCamera camera)
        {
            Matrix transform = TransformsUtil.getFacingTransform(this.position, mazeTransform, camera);

            drawer.addInstance(transform, currentDrawPosition, lastDrawPosition, controller);
        }

        protected void addExplosion(Vector3 position)
        {
            drawer.addExplosion(position);
        }
    }
}
