/*
 * Intro state that plays three splash screens in order, two logo screens followed by the game name
 * screen, and loops back to the first after the last. init builds and initialises the screens once
 * and resets their timers, and entering the state resets them again. Screens advance in draw
 * rather than in update: when the current screen's draw reports done, the index moves on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Starter.Presentation
{
    public class PresentationState : State
    {
        /// <summary>
        /// Index into screens. draw puts it back to 0 as soon as it reaches screens.Length, so
        /// update and draw never index past the end.
        /// </summary>
        private int currentScreen;
        private PresentationScreen[] screens;
        /// <summary>
        /// The same object as screens[2].
        /// </summary>
        private GameNameScreen gameNameScreen;

        private GraphicsDevice device;

        public PresentationState(Game1 game)
            : base(game)
        {

        }

        public override void init(GraphicsDevice device)
        {
            this.device = device;

            // Load state variables
            screens = new PresentationScreen[3];

            // Each logo screen fades from black for 1.5 s, holds on white for 3 s and fades back
            // to black for 1.5 s, 6 s in total.
            screens[0] = new PresentationScreen(
                device,
                this,
                "Content/gameAssets/Presentation/syveVel",
                Color.Black,
                Color.White,
                Color.Black,
                1.5f,
                3.0f,
                1.5f
                );
            screens[1] = new PresentationScreen(
                device,
                this,
                "Content/gameAssets/Presentation/insulin",
                Color.Black,
                Color.White,
                Color.Black,
                1.5f,
                3.0f,
                1.5f
                );

            // The game name screen holds for 30 s, so one full loop of the three screens lasts
            // about 6 + 6 + 33 = 45 seconds.
            gameNameScreen = new GameNameScreen(
                device, this,
                "Content/gameAssets/Presentation/gameName",
                Color.Black,
                new Color(240, 218, 130, 255),
                Color.Black,
                1.5f,
                30.0f,
                1.5f,
                new Color(160, 103, 57, 255)
                );
            screens[2] = gameNameScreen;

            // Init screens
            for (int i = 0; i < screens.Length; ++i)
            {
                screens[i].init();
            }

            // First reset
            reset();
        }

        public override void onActivated()
        {
        }

        public override void enterState()
        {
            // Every time the state is entered, it starts again from the first screen with full
            // timers.
            reset();

            gameNameScreen.reset();
        }

        private void reset()
        {
            // Reset current screen
            currentScreen = 0;

            // Reset timing
            for (int i = 0; i < screens.Length; ++i)
            {
                screens[i].reset();
            }
        }

        public override void exitState()
        {
            // Does nothing
        }

        public override void update(GameTime gameTime)
        {
            // Update current screen
            screens[currentScreen].update(gameTime);
        }

        public override void draw(GameTime gameTime)
        {
            // Draw current screen
            if (screens[currentScreen].draw(gameTime))
            {
                // Example: when the third screen finishes, currentScreen becomes 3, which equals
                // screens.Length, so reset sets it back to 0 with fresh timers before update or
                // draw use it.
                currentScreen++;
                if (currentScreen >= screens.Length)
                {
                    // Loop screen
                    reset();
                }
            }
        }
    }
}
