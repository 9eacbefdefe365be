/*
 * Drives a blob's face as a loop of texture frames, advanced on a fixed per-frame timer. Callers
 * queue an animation with setAnimation, possibly from another thread, and call update once per
 * frame. Update only takes the queued animation when the current one has finished; otherwise it
 * falls back to the default set. A requested animation plays frames 0–14 as an intro, loops frames
 * 15–29 until its duration has run out, then plays the intro backwards, while the default set
 * loops frames 0–14 with no transition. getCurrentFace returns the texture chosen by the last
 * update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Starter.Match.Blob
{
    /// <summary>
    /// Settings for one playing or queued animation; a null animation array means nothing is
    /// playing or queued.
    /// </summary>
    public class Animation
    {
        public Texture2D[] animation = null;
        public bool hasTransition = false;
        public bool animateMain = false;
        /// <summary>
        /// Seconds the main loop should keep repeating; it is only checked when a 15-frame cycle
        /// ends, so playback always runs to whole cycles.
        /// </summary>
        public float timeLeft = 0;
    }

    public class AnimationManager
    {
        private const int TRANSITION_FORWARD = 0;
        private const int MAIN_ANIMATION = 1;
        private const int TRANSITION_BACKWARDS = 2;

        private static Random random = new Random();

        private float timePerFrame;
        private float frameTimeLeft;
        private int currentFrame;

        private Texture2D[] defaultAnimation;

        private Animation currentAnimation = new Animation();
        private Animation nextAnimation = new Animation();

        private Texture2D currentFace; 

        /// <summary>
        /// Holds one of the three constants above and decides whether currentFrame counts up, loops
        /// or counts down.
        /// </summary>
        private int state;
        /// <summary>
        /// Index of the first main-loop frame: 15 for requested animations, 0 for the default set.
        /// </summary>
        private int mainAnimationOffset;

        public AnimationManager(float timePerFrame, Texture2D[] defaultAnimation)
        {
            this.timePerFrame = timePerFrame;
            this.defaultAnimation = defaultAnimation;

            frameTimeLeft = timePerFrame;
            currentFace = defaultAnimation[0];
        }

        /// <summary>
        /// Only stores the request, so a later call before update replaces it. The request then
        /// waits until the animation now playing ends, including a default cycle.
        /// </summary>
        public void setAnimation(Texture2D[] animation, float duration)
        {
            lock (this)
            {
                this.nextAnimation.animation = animation;
                this.nextAnimation.hasTransition = true;
                this.nextAnimation.animateMain = true;
                this.nextAnimation.timeLeft = duration;
            }
        }

        public void update(GameTime gameTime)
        {
            lock (this)
            {
                if (currentAnimation.animation == null)
                {
                    if (nextAnimation.animation == null)
                    {
                        currentAnimation.animation = defaultAnimation;
                        currentAnimation.hasTransition = false;
                        // Default cycles animate their frames only about a quarter of the time;
                        // otherwise frame 0 is held for one 15-frame cycle.
                        currentAnimation.animateMain = random.NextDouble() > 0.75;
                        // A zero duration makes each default cycle end after its first 15 frames,
                        // so a queued request is picked up at least that often.
                        currentAnimation.timeLeft = 0.0f;
                        state = MAIN_ANIMATION;
                        mainAnimationOffset = 0;
                    }
                    else
                    {
                        currentAnimation.animation = nextAnimation.animation;
                        currentAnimation.hasTransition = nextAnimation.hasTransition;
                        currentAnimation.animateMain = nextAnimation.animateMain;
                        currentAnimation.timeLeft = nextAnimation.timeLeft;
                        state = TRANSITION_FORWARD;
                        mainAnimationOffset = 15;
                    }

                    // Marks the request as consumed so it plays once.
                    nextAnimation.animation = null;
                }
            }

            currentAnimation.timeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            bool nextFrame = false;
            frameTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The timer is reset rather than carried over, so at most one frame advances per
            // update, even after a long frame.
            if (frameTimeLeft < 0)
            {
                frameTimeLeft = timePerFrame;
                nextFrame = true;
            }

            bool clearAnimation = false;

            if (state == TRANSITION_FORWARD)
            {
                if (nextFrame)
                {
                    currentFrame++;
                }

                if (currentFrame >= 15)
                {
                    currentFrame = 0;
                    state = MAIN_ANIMATION;
                }
            }
            else if (state == MAIN_ANIMATION)
            {
                if (nextFrame)
                {
                    currentFrame++;
                }

                // With timePerFrame 0.05 and duration 2, the intro ends near 0.75 s. The loop then
                // ends near 1.5 s with time left, so it repeats, and near 2.25 s with none, so the
                // backward intro starts.
                if (currentFrame >= 15)
                {
                    if (currentAnimation.timeLeft > 0)
                    {
                        currentFrame = 0;
                    }
                    else
                    {
                        if (!currentAnimation.hasTransition)
                        {
                            currentFrame = 0;

                            clearAnimation = true;
                        }
                        else
                        {
                            // Starting at 14 replays the intro frames in reverse down to frame 0.
                            currentFrame = 14;
                            state = TRANSITION_BACKWARDS;
                        }
                    }
                }
            }
            else if (state == TRANSITION_BACKWARDS)
            {
                if (nextFrame)
                {
                    currentFrame--;
                }

                if (currentFrame < 0)
                {
                    currentFrame = 0;
                    // Setting frame 0 keeps the index valid for the face lookup below. The next
                    // update then picks a new animation, which sets its own state.
                    state = TRANSITION_FORWARD;

                    clearAnimation = true;
                }
            }

            // Requested animations need at least 30 textures and the default set at least 15,
            // since the index reaches the offset plus 14.
            if (state == MAIN_ANIMATION)
            {
                if (currentAnimation.animateMain)
                {
                    currentFace = this.currentAnimation.animation[mainAnimationOffset + currentFrame];
                }
                else
                {
                    currentFace = this.currentAnimation.animation[mainAnimationOffset];
                }
            }
            else
            {
                currentFace = this.currentAnimation.animation[currentFrame];
            }

            if (clearAnimation)
            {
                // Cleared only after the face is picked, so this update still shows a frame; the
                // next update chooses what plays next.
                this.currentAnimation.animation = null;
            }
        }

        public Texture2D getCurrentFace()
        {
            return currentFace;
        }
    }
}
