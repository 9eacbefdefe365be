/*
 * One splash screen of the intro sequence: a centred texture shown through a fade in, a hold and a
 * fade out, each with its own length. reset loads the three countdowns. Each draw spends the
 * frame's elapsed time on the first phase that still has time left, clears the screen to a colour
 * blended between startColor, mainColor and endColor, and draws the component with an alpha tied
 * to the phase progress. draw returns true once all three countdowns have run out and keeps doing
 * so until reset. init must run before draw, since it builds the component; subclasses can replace
 * the central component and add drawing through onDrawRegistration.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Container;
using SyveVel.Util.Menu.Texture;
using SyveVel.Util.FileSystem;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Container.LayoutManager;

namespace Starter.Presentation
{
    public class PresentationScreen
    {
        protected GraphicsDevice device;
        protected PresentationState presentationState;

        /*
         * Texture
         */
        private String texture;

        /*
         * Component
         */
        private BCComponent component;

        /*
         * Colors
         */
        private Color startColor;
        /// <summary>
        /// The clear colour at the end of the fade in and throughout the hold; startColor and
        /// endColor are the clear colours at the two ends of the sequence.
        /// </summary>
        private Color mainColor;
        private Color endColor;

        /*
         * Auxiliary variables
         */
        private float fadeInTime;
        private float mainTime;
        private float fadeOutTime;
        private float fadeInTimeLeft;
        private float mainTimeLeft;
        /// <summary>
        /// Countdowns in seconds that draw uses up. The matching *Time fields keep the full
        /// lengths, for reset and for the progress ratios.
        /// </summary>
        private float fadeOutTimeLeft;

        /*
         * Constructor
         */
        public PresentationScreen(
            GraphicsDevice device,
            PresentationState presentationState,
            String texture,
            Color startColor,
            Color mainColor,
            Color endColor,
            float fadeInTime,
            float mainTime,
            float fadeOutTime
            )
        {
            // Parameters
            this.device = device;
            this.presentationState = presentationState;
            this.texture = texture;
            this.startColor = startColor;
            this.mainColor = mainColor;
            this.endColor = endColor;
            this.fadeInTime = fadeInTime;
            this.mainTime = mainTime;
            this.fadeOutTime = fadeOutTime;
        }

        /// <summary>
        /// Wraps the central component in a forced-aspect container, then in a fixed container
        /// centred at (0.5, 0.5), and lays it out once over the full viewport (0, 0, 1, 1); this
        /// class does not lay it out again.
        /// </summary>
        public virtual void init()
        {
            // Component
            BCComponent component = createCentralComponent();

            // Centralize
            BCContainer forcedAspectContainer = new BCContainer(new BCForceAspectLayoutManager());
            forcedAspectContainer.addComponent(component);

            BCContainer fixedContainer = new BCContainer(new BCFixedLayoutManager(new Vector2(0.5f, 0.5f)));
            fixedContainer.addComponent(forcedAspectContainer);

            fixedContainer.layoutComponents(device.Viewport, new Vector4(0, 0, 1, 1));

            fixedContainer.select();

            fixedContainer.setUseTransition(false);

            // Set content
            this.component = fixedContainer;
        }

        /// <summary>
        /// Virtual so that a subclass can present something other than a plain texture. The base
        /// version passes white and a fully transparent white, so what shows depends on the alpha
        /// that draw sets.
        /// </summary>
        protected virtual BCComponent createCentralComponent()
        {
            // Component
            return new BCTextureStaticComponent(
                BCFileSystem.instance.Load<Texture2D>(texture),
                1, // doesn't matter
                1, // doesn't matter
                Color.White, // The parameterizable alpha will take care of which color should be drawn
                new Color(255, 255, 255, 0)
                );
        }

        /// <summary>
        /// Must run before the first draw. Otherwise every countdown is 0, and draw goes straight
        /// to endColor and reports done.
        /// </summary>
        public void reset()
        {
            /*
             * Reset times
             */
            fadeInTimeLeft = fadeInTime;
            mainTimeLeft = mainTime;
            fadeOutTimeLeft = fadeOutTime;
        }

        public virtual void update(GameTime gameTime)
        {
            // Does nothing
        }

        public bool draw(GameTime gameTime)
        {
            bool done = false;
            Color color = Color.White;
            float screenAlpha = 0;

            /*
             * Define colors
             */
            if (fadeInTimeLeft > 0)
            {
                // Progress from 0 to 1. Example: with fadeInTime 1.5 and 0.5 s left, screenAlpha
                // is 1 - 0.5/1.5 ≈ 0.67, so the clear colour is about one third startColor and two
                // thirds mainColor.
                screenAlpha = 1 - fadeInTimeLeft / fadeInTime;

                // Linear blend per channel; the byte cast truncates, so black to white at exactly
                // two thirds gives 170.
                color.R = (byte)((startColor.R) * (1 - screenAlpha) + mainColor.R * screenAlpha);
                color.G = (byte)((startColor.G) * (1 - screenAlpha) + mainColor.G * screenAlpha);
                color.B = (byte)((startColor.B) * (1 - screenAlpha) + mainColor.B * screenAlpha);
                color.A = (byte)((startColor.A) * (1 - screenAlpha) + mainColor.A * screenAlpha);

                // Time is subtracted after the colour is computed, so a phase can end below zero;
                // the next frame moves on to the next phase and does not carry the overshoot over.
                fadeInTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (mainTimeLeft > 0)
            {
                screenAlpha = 1;

                color = mainColor;

                mainTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (fadeOutTimeLeft > 0)
            {
                // Runs from 1 down to 0 during the fade out: at 1 the colour is pure mainColor,
                // and near 0 it is almost pure endColor.
                screenAlpha = fadeOutTimeLeft / fadeOutTime;

                color.R = (byte)((endColor.R) * (1 - screenAlpha) + mainColor.R * screenAlpha);
                color.G = (byte)((endColor.G) * (1 - screenAlpha) + mainColor.G * screenAlpha);
                color.B = (byte)((endColor.B) * (1 - screenAlpha) + mainColor.B * screenAlpha);
                color.A = (byte)((endColor.A) * (1 - screenAlpha) + mainColor.A * screenAlpha);

                fadeOutTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                // All phases are spent: the screen is cleared to endColor, the component is
                // hidden, and done is reported on every call until reset.
                screenAlpha = 0;

                color = endColor;

                done = true;
            }

            // Clear device
            device.Clear(color);

            // Squared alpha keeps the component dimmer than the background during the fades: at
            // progress 0.5 its alpha is 0.25, while the clear colour is already halfway.
            component.setMaxAlpha(screenAlpha * screenAlpha);

            // Subclasses get the same squared alpha before the main component registers for
            // drawing.
            onDrawRegistration(screenAlpha * screenAlpha);

            // Draw
            component.registerForDraw(new Vector4(0, 0, 1, 1));

            // Draws whatever the shared texture drawer has registered this frame, including
            // anything added in onDrawRegistration.
            BCTextureComponentDrawer.instance.draw(gameTime);

            return done;
        }

        /// <summary>
        /// Hook for subclasses to register extra components; it is called every frame after
        /// setMaxAlpha and before the main component registers.
        /// </summary>
        public virtual void onDrawRegistration(float screenAlpha)
        {

        }
    }
}
