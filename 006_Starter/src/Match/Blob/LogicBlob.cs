/*
 * Keeps the game state of one player's blob as it moves through the maze graph toward a fixed end
 * node. That state covers its speed, the timed effects of powerups, the held powerup, its face
 * animations and its movement sound. update runs each frame with the player's movement direction.
 * It ticks every timer, picks a velocity from the active effects, moves through the inherited
 * moveInGraph, plays or pauses the move sound, advances the animations and the powerup shuffle,
 * and declares the player winner once close enough to the destination. The power-based setters
 * only start timers, while solve and setGoingBack also redirect the inherited movement toward the
 * end or the start node.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SyveVel.Util.FileSystem;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Starter.Match.Maze;
using Starter.Match.Util;
using Starter.Match.Players;
#endregion

namespace Starter.Match.Blob
{
    public class LogicBlob : MovingObject
    {
        #region boost

        /// <summary>
        /// Extra speed added to the base speed at full boost. The same constant also divides the
        /// effects volume for this blob's sounds.
        /// </summary>
        private const float SPPED_BOOST = 10;
        private const float SPPED_BOOST_TIME = 4;

        #endregion

        /// <summary>
        /// This is a squared distance, so the blob wins once it is within 5 units of its
        /// destination.
        /// </summary>
        private const float WIN_DISTANCE_SQ = 25;

        LogicMatch match;
        Player player;
        Vector4 color;
        /// <summary>
        /// Base speed in units per second. Every velocity below is multiplied by the elapsed
        /// seconds of the frame.
        /// </summary>
        float speed = 20;
        Vector3 destination;

        #region boost

        float speedBoostTimeLeft;

        private AnimationManager blobAnimationManager;
        private AnimationManager wifeAnimationManager;

        /// <summary>
        /// After a powerup is picked up, the icon shuffles through 10 random powerups at 0.125 s
        /// each, 1.25 s in all, before the real one can be used.
        /// </summary>
        private const int POWERUP_IMAGE_CHANGES = 10;
        private const float POWERUP_IMAGE_CHANGE_WAIT = 0.125f;
        private Starter.Match.Items.Powerups.Powerup currentPowerup;
        private int currentPowerupStrength;
        private int powerupImageChangeCount;
        private Starter.Match.Items.Powerups.Powerup fakePowerup;
        float powerupImageChangeTimeLeft;

        #endregion

        #region goingback

        private FixedDestinationResolver startDestinationResolver;
        private FixedDestinationResolver endDestinationResolver;
        /// <summary>
        /// The effect timers start at -1 and keep counting below zero. A positive value means the
        /// effect is active.
        /// </summary>
        private float goBackTimeLeft = -1;
        private const float GO_BACK_TIME = 3;
        #endregion

        #region solve

        private float solveTimeLeft = -1;
        private const float SOLVE_TIME = 3;
        private GameTime lastGameTime;

        #endregion

        #region bomb

        private float bombTimeLeft = -1;
        private const float BOMB_TIME = 5;

        #endregion

        #region slippery

        private float slipperyTimeLeft = -1;
        private const float SLIPPERY_BLOB_SPEED = 60;
        private const float SLIPPERY_MAZE_TURN_MODULATOR = 0.25f;
        private const float SLIPPERY_TIME = 5;
        #endregion

        #region sounds

        private BlobSounds blobSounds;
        private SoundEffectInstance moveSound;

        #endregion

        public LogicBlob(LogicMaze maze, LogicMatch match, Player player, int start, int end, Vector4 color)
        {
            this.match = match;
            this.player = player;
            this.color = color;

            // The destination is the end node's position and never changes here. Only the movement
            // resolvers switch between the start node and the end node.
            this.destination = maze.mazeGraph.getNode(end).getData().position;

            this.blobAnimationManager =
                    new AnimationManager(1.0f/60.0f, AnimationsManager.instance.getBlobDefaultAnimation());
            this.wifeAnimationManager =
                    new AnimationManager(1.0f/60.0f, AnimationsManager.instance.getWifeDefaultAnimation());
            this.fakePowerup = Starter.Match.Items.Powerups.PowerupRepository.instance.getRandomPowerup();

            // The blob starts at the start node's position, with Vector3.Down as its initial
            // direction.
            this.reset(maze, start, maze.mazeGraph.getNode(start).getData().position, Vector3.Down);
            this.startDestinationResolver = new FixedDestinationResolver(start);
            this.endDestinationResolver = new FixedDestinationResolver(end);

            blobSounds = BlobSounds.getInstance();
            // The move sound is chosen by matching the player's win message, with one sound for
            // each of the four colours.
            if ((player.getWinMessage().Equals("RedWins")))
            {
                moveSound = this.blobSounds.move1;
            } else if ((player.getWinMessage().Equals("BlueWins")))
            {
                moveSound = this.blobSounds.move2;
            }
            else if ((player.getWinMessage().Equals("GreenWins")))
            {
                moveSound = this.blobSounds.move3;
            }
            else if ((player.getWinMessage().Equals("YellowWins")))
            {
                moveSound = this.blobSounds.move4;
            }
        }

        public float activateSpeedBoost(int power)
        {
            // Lasts four seconds per power level, so power 2 gives 8 s. The same value is returned
            // to the caller.
            this.speedBoostTimeLeft = SPPED_BOOST_TIME*power;
            return this.speedBoostTimeLeft;
        }

        public float gerSlipperyTurnModulator()
        {
            // The turn modulator is a quarter while slippery is active, and 1 otherwise.
            if (slipperyTimeLeft > 0)
            {
                return SLIPPERY_MAZE_TURN_MODULATOR;
            }
            return 1;
        }

        public float gerSpeedBoostModulator()
        {
            // Gives full boost until the last second, then tapers off linearly. With 0.5 s left,
            // the extra speed is 10 × 0.5 = 5, for a total of 25.
            return Math.Min(speedBoostTimeLeft, 1);
        }

        public float solve(int power)
        {
            // Each power level adds half the base time: power 1 gives 3 + 1.5 = 4.5 s, and power 2
            // gives 6 s. Movement then restarts from the current edge with a resolver aimed at the
            // end node.
            solveTimeLeft = SOLVE_TIME + power*SOLVE_TIME/2;
            reset(maze, currentStartNode, currentEndNode, position, endDestinationResolver);
            return solveTimeLeft;
        }

        public float setGoingBack(int power)
        {
            goBackTimeLeft = GO_BACK_TIME + power*GO_BACK_TIME/2;
            // Uses the same duration formula, but the resolver steers the blob back toward its
            // start node.
            reset(maze, currentStartNode, currentEndNode, position, startDestinationResolver);
            return goBackTimeLeft;
        }

        public float setBombed(int power)
        {
            bombTimeLeft = BOMB_TIME + power*BOMB_TIME/2;
            return bombTimeLeft;
        }

        public float setSlippery(int power)
        {
            slipperyTimeLeft = SLIPPERY_TIME + power*SLIPPERY_TIME/2;
            return slipperyTimeLeft;
        }

        public Vector3 getPosition()
        {
            return position;
        }

        public Vector3 getDestination()
        {
            return destination;
        }

        public int getCurrentStartNode()
        {
            return currentStartNode;
        }

        public int getCurrentEndNode()
        {
            return currentEndNode;
        }

        public Vector4 getColor()
        {
            return color;
        }

        public void update(GameTime gameTime, Vector3 movementDirection)
        {
            lastGameTime = gameTime;
            #region boost

            this.speedBoostTimeLeft -= (float) gameTime.ElapsedGameTime.TotalSeconds;
            if (this.speedBoostTimeLeft < 0.0f)
            {
                this.speedBoostTimeLeft = 0.0f;
            }

            #endregion

            #region goBack

            // This is sampled before the timers are decremented, so it marks whether an automatic
            // move was running when the frame began.
            bool needResetMovementToPlayer = solveTimeLeft > 0 || goBackTimeLeft > 0;
            goBackTimeLeft -= (float) gameTime.ElapsedGameTime.TotalSeconds;

            #endregion

            #region bomb

            bombTimeLeft -= (float) gameTime.ElapsedGameTime.TotalSeconds;

            #endregion

            #region slippery

            slipperyTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            #endregion

            #region solve

            solveTimeLeft -= (float) gameTime.ElapsedGameTime.TotalSeconds;
            // Once both automatic moves have run out, the player's commander is told to release
            // control. Because of the flag sampled above, this fires only on the frame where they
            // end.
            if (needResetMovementToPlayer && solveTimeLeft < 0 && goBackTimeLeft < 0)
            {
                player.getCommander().onControledRelease();   
            }

            #endregion

            Vector3 velocity;
            // Automatic moves take priority over bomb and slippery and ignore the player's
            // direction. They follow calculateDirection at the normal boosted speed.
            if (solveTimeLeft > 0 || goBackTimeLeft > 0)
            {
                velocity = this.calculateDirection()*(speed + SPPED_BOOST*gerSpeedBoostModulator()) *
                                (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                #region bombed
                if (bombTimeLeft > 0)
                {
                    // A bomb freezes the blob for as long as it lasts.
                    velocity = Vector3.Zero;
                }
                else
                {
                    #region slippery

                    if (slipperyTimeLeft > 0)
                    {
                        // Slippery speed is 20 + 60 = 80, whatever the boost.
                        velocity = movementDirection * (speed + SLIPPERY_BLOB_SPEED) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else
                    {
                        velocity = movementDirection * (speed + SPPED_BOOST * gerSpeedBoostModulator()) * (float)gameTime.ElapsedGameTime.TotalSeconds;                        
                    }
                    #endregion
                }
                #endregion
            }
            // moveInGraph reports whether the blob moved. The sound plays only while it moves, and
            // it is paused rather than stopped when the blob halts.
            if (this.moveInGraph(velocity))
            {
                if (this.moveSound.State != SoundState.Playing)
                {
                    // The volume is the effects volume divided by 10, so an effects volume of 1
                    // gives 0.1.
                    this.moveSound.Volume = (this.match.game.getEffectsVolume())/SPPED_BOOST;
                    this.moveSound.Play();
                }
            }
            else
            {
                if (this.moveSound.State == SoundState.Playing)
                {
                    this.moveSound.Pause();
                }
            }

            #region Powerup and animation

            this.blobAnimationManager.update(gameTime);
            this.wifeAnimationManager.update(gameTime);

            this.powerupImageChangeTimeLeft -= (float) gameTime.ElapsedGameTime.TotalSeconds;
            // This ticks every frame even when no powerup is held. The count only matters while
            // currentPowerup is set.
            if (this.powerupImageChangeTimeLeft < 0)
            {
                this.powerupImageChangeTimeLeft = POWERUP_IMAGE_CHANGE_WAIT;
                this.powerupImageChangeCount--;
                Starter.Match.Items.Powerups.Powerup rendom =
                        Starter.Match.Items.Powerups.PowerupRepository.instance.getRandomPowerup();
                // Keeps drawing until the pick differs from the last fake, so the shown icon
                // changes at every step of the shuffle.
                while (rendom == this.fakePowerup)
                {
                    rendom = Starter.Match.Items.Powerups.PowerupRepository.instance.getRandomPowerup();
                }
                this.fakePowerup = rendom;
            }           

            #endregion

            if (Vector3.DistanceSquared(position, this.destination) < WIN_DISTANCE_SQ)
            {
                this.match.setWinner(this.player);
            }
        }

        public Texture2D getBlobFace()
        {
            return this.blobAnimationManager.getCurrentFace();
        }

        public void setBlobAnimation(String animation, float duration)
        {
            this.blobAnimationManager.setAnimation(
                    AnimationsManager.instance.getAnimation(animation), duration);
            // Plays the animation's sound, if it has one, using the GameTime saved by the latest
            // update and the same reduced volume as the move sound.
            SyveVel.Audio.SoundEffectImpl.BCSound_SE soundAnimation = AnimationsManager.instance.getSound(animation);
            if (soundAnimation != null)
            {
                soundAnimation.play(this.lastGameTime, this.match.game.getEffectsVolume()/SPPED_BOOST);                
            }
        }

        public Texture2D getWifeFace()
        {
            return this.wifeAnimationManager.getCurrentFace();
        }

        public void setWifeAnimation(String animation, float duration)
        {
            this.wifeAnimationManager.setAnimation(
                    AnimationsManager.instance.getAnimation(animation), duration);
        }

        public void setPowerup(Starter.Match.Items.Powerups.Powerup powerup)
        {
            // Passing null clears the held powerup and ends any shuffle.
            if (powerup == null)
            {
                this.currentPowerup = null;
                this.currentPowerupStrength = 0;
                this.powerupImageChangeCount = 0;
                this.powerupImageChangeTimeLeft = 0;
            }
            else if (this.currentPowerup != null)
            {
                // Picking up another powerup while holding one keeps the held powerup and only
                // raises its strength, up to 5.
                this.currentPowerupStrength++;
                if (this.currentPowerupStrength > 5)
                {
                    this.currentPowerupStrength = 5;
                }
            }
            else
            {
                this.currentPowerup = powerup;
                this.currentPowerupStrength = 0;
                // A new powerup starts at strength 0 and begins the icon shuffle.
                this.powerupImageChangeCount = POWERUP_IMAGE_CHANGES;
                this.powerupImageChangeTimeLeft = POWERUP_IMAGE_CHANGE_WAIT;
            }
        }

        public Texture2D getPowerupIcon()
        {
            if (this.currentPowerup != null)
            {
                // A random fake icon is shown while the shuffle runs, and the real icon once it
                // ends.
                if (this.powerupImageChangeCount <= 0)
                {
                    return this.currentPowerup.getIcon();
                }
                else
                {
                    return this.fakePowerup.getIcon();
                }
            }
            else
            {
                return Starter.Match.Items.Powerups.PowerupRepository.instance.getDefaultIcon();
            }
        }

        public Starter.Match.Items.Powerups.Powerup getPowerup()
        {
            // Both the powerup and its strength stay hidden, as null and 0, until the shuffle
            // ends, so the powerup cannot be used early.
            if (this.currentPowerup != null && this.powerupImageChangeCount <= 0)
            {
                return this.currentPowerup;
            }
            return null;
        }

        public int getPowerupStrength()
        {
            if (this.currentPowerup != null && this.powerupImageChangeCount <= 0)
            {
                return this.currentPowerupStrength;
            }
            return 0;
        }
    }
}
