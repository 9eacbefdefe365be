using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Starter;
using Starter.Menu;
using Starter.Pause;
using Starter.Presentation;
using SyveVel.Util.Menu;
using Xunit;

namespace Tests.Starter
{
    /// <summary>
    /// Drives Game1 through the stand-in: Tick runs one frame of 1/60 s, the pad is player one's.
    /// </summary>
    public static class StarterGame
    {
        public static Game1 start()
        {
            ProgramFolder.use("Starter");
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            return new Game1();
        }

        /// <summary>
        /// Ticks until the current state is of type S, for at most the given wall-clock seconds
        /// (loading runs on its own thread); gives that state, or null.
        /// </summary>
        public static S tickUntil<S>(Game1 game, double seconds) where S : State
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                game.Tick();
                Thread.Sleep(1);
                if (game.stateMachine != null && game.stateMachine.getCurrentState() is S)
                {
                    return (S)game.stateMachine.getCurrentState();
                }
            }
            return null;
        }

        /// <summary>
        /// Holds the buttons down for a few frames, then lets them go for a few more.
        /// </summary>
        public static void press(Game1 game, params Buttons[] buttons)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
            tick(game, 3);
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            tick(game, 3);
        }

        public static void tick(Game1 game, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                game.Tick();
            }
        }
    }

    /// <summary>
    /// Steps the Starter tests share: to the main menu, through its screens, and the saves.
    /// </summary>
    public static class MenuSteps
    {
        /// <summary>
        /// From the start to the main menu, faded in, with the storage device asked for.
        /// </summary>
        public static MenuState toMainMenu(out Game1 game)
        {
            game = StarterGame.start();
            return toMainMenu(game);
        }

        public static MenuState toMainMenu(Game1 game)
        {
            Assert.NotNull(StarterGame.tickUntil<PresentationState>(game, 30));
            MenuState menu = null;
            for (int i = 0; i < 60 && menu == null; i++)
            {
                StarterGame.press(game, Buttons.Start);
                menu = StarterGame.tickUntil<MenuState>(game, 1);
            }
            Assert.NotNull(menu);
            StarterGame.tick(game, 60);
            return menu;
        }

        /// <summary>
        /// Presses each button in turn, then waits out the fade between screens.
        /// </summary>
        public static void go(Game1 game, params Buttons[] buttons)
        {
            foreach (Buttons button in buttons)
            {
                StarterGame.press(game, button);
            }
            StarterGame.tick(game, 60);
        }

        /// <summary>
        /// Pauses the match and picks Quit, the pause menu's fourth entry: back to the menu.
        /// </summary>
        public static MenuState quitMatch(Game1 game)
        {
            StarterGame.press(game, Buttons.Start);
            Assert.NotNull(StarterGame.tickUntil<PauseState>(game, 5));
            StarterGame.press(game, Buttons.DPadDown);
            StarterGame.press(game, Buttons.DPadDown);
            StarterGame.press(game, Buttons.DPadDown);
            StarterGame.press(game, Buttons.A);
            return StarterGame.tickUntil<MenuState>(game, 5);
        }

        public const string SAVES = "Storage/Starter";

        /// <summary>
        /// Every start that reaches the menu saves under Storage/: the menu tests delete that before and after.
        /// </summary>
        public static void deleteSaves()
        {
            if (File.Exists(SAVES)) File.Delete(SAVES);
            if (Directory.Exists(SAVES)) Directory.Delete(SAVES, true);
            if (Directory.Exists("Storage") && Directory.GetFileSystemEntries("Storage").Length == 0) Directory.Delete("Storage");
        }

        /// <summary>
        /// The screen shown and the entry focused on it.
        /// </summary>
        public static void shows(MenuState menu, BCComponent screen, BCComponent focused)
        {
            Assert.Same(screen, menu.fadeLayout.getPresentedComponent());
            Assert.Same(focused, menu.menuManager_1.getFocused());
        }
    }
}
