/*
 * Drives player one's pad through the main menu and its screens, checking which component is
 * focused and which is presented after each step. toMainMenu fills the static game and menu fields
 * that every helper reads, so each test calls it first; this holds because the tests run one at a
 * time. ends runs the game loop on a task to learn whether a choice made the game exit. field and
 * soundVolumes read private fields by reflection to get at the volumes the effects actually play
 * at.
 */
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Starter;
using Starter.Menu;
using Starter.Presentation;
using SyveVel.Util.Menu;
using Xunit;

namespace Tests.Starter
{
    /// <summary>
    /// The main menu's jobs: navigation, exit, buy and options, driven with player one's pad.
    /// </summary>
    public class MainMenuTests
    {
        /// <summary>
        /// Overwritten by each test's toMainMenu; nothing carries over from one test to the next.
        /// </summary>
        private static Game1 game;
        private static MenuState menu;

        /// <summary>Starts the game and goes through the title screen to the main menu, its fades done.</summary>
        private static void toMainMenu()
        {
            menu = MenuSteps.toMainMenu(out game);
        }

        /// <summary>Presses the buttons in turn, each followed by time for a screen fade.</summary>
        private static void press(params Buttons[] buttons)
        {
            foreach (Buttons button in buttons)
            {
                StarterGame.press(game, button);
                // Sixty frames after each press let a screen fade finish before the next press or
                // check.
                StarterGame.tick(game, 60);
            }
        }

        private static BCComponent focused { get { return menu.menuManager_1.getFocused(); } }
        private static BCComponent presented { get { return menu.fadeLayout.getPresentedComponent(); } }

        /// <summary>The stand-in's Exit ends Run at once; a game that did not exit is stopped after 2 s.</summary>
        private static bool ends()
        {
            // Run on another task, so a game that never exits cannot block the test.
            Task run = Task.Run(game.Run);
            if (run.Wait(2000)) return true;
            // Stops a loop that is still running, so that it does not go on into the next test.
            game.Exit();
            run.Wait();
            return false;
        }

        private static object field(object o, string name)
        {
            // Finds only instance fields declared on the object's runtime type, not private fields
            // of its base types; a wrong name makes GetField return null and the call throw.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>The volumes of the SoundEffectInstances behind one of the menu's sounds.</summary>
        private static float[] soundVolumes(int sound)
        {
            // Path: menu.sounds[sound].effectSound.instances[*].soundInstance.Volume.
            object effectSound = field(((object[])field(menu, "sounds"))[sound], "effectSound");
            return ((object[])field(effectSound, "instances")).Select(i => ((SoundEffectInstance)field(i, "soundInstance")).Volume).ToArray();
        }

        [Fact]
        public void UpAndDownMoveTheFocusOverTheEntriesAndBGoesBackFromOptions()
        {
            toMainMenu();
            MainMenu main = menu.mainMenu;
            Assert.Same(main.startGame, focused);
            // Exit is listed twice: Down on the last entry leaves focus on exit instead of
            // wrapping.
            foreach (BCComponent next in new[] { main.custom, main.options, main.buyGame, main.exit, main.exit })
            {
                press(Buttons.DPadDown);
                Assert.Same(next, focused);
            }
            // Two Ups from exit go back over buyGame to options.
            press(Buttons.DPadUp, Buttons.DPadUp);
            Assert.Same(main.options, focused);
            press(Buttons.A);
            Assert.Same(menu.options.mainComponent, presented);
            // B returns from options to the main menu, with focus back on Start Game rather than
            // Options.
            press(Buttons.B);
            Assert.Same(main.mainComponent, presented);
            Assert.Same(main.startGame, focused);
        }

        [Fact]
        public void ExitInTrialShowsTheFullGameDescriptionThenEnds()
        {
            toMainMenu();
            // In trial, four Downs reach exit, the fifth entry.
            press(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            Assert.Same(menu.fullGameDescription.mainComponent, presented);
            press(Buttons.DPadRight, Buttons.A);
            Assert.True(ends());
        }

        [Fact]
        public void ExitInTheFullGameEnds()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                toMainMenu();
                // The full game has no Buy entry, so three Downs reach exit.
                Assert.Null(menu.mainMenu.buyGame);
                press(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.True(ends());
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void BuyShowsThatTheMarketplaceCannotBeShownAndOkReturns()
        {
            toMainMenu();
            // In trial the fourth entry, three Downs down, is Buy.
            press(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            Assert.Same(menu.cantDisplayMarketplace.mainComponent, presented);
            Assert.Same(menu.cantDisplayMarketplace.okLabel, focused);
            press(Buttons.A);
            Assert.Same(menu.mainMenu.mainComponent, presented);
            Assert.Same(menu.mainMenu.startGame, focused);
        }

        [Fact]
        public void ABoughtGameLosesTheBuyOptionAndExitsDirectly()
        {
            toMainMenu();
            Guide.SimulateTrialMode = false;
            try
            {
                // One tick lets the menu see the change and drop Buy, so three Downs reach exit,
                // as the next assert shows.
                StarterGame.tick(game, 1);
                press(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown);
                Assert.Same(menu.mainMenu.exit, focused);
                press(Buttons.A);
                Assert.True(ends());
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void OptionsChangeTheVolumesAndDifficultyThatTheGameReads()
        {
            toMainMenu();
            press(Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            Assert.Same(menu.options.mainComponent, presented);
            press(Buttons.DPadLeft);
            // One step lowers the music to 3, which plays at one tenth per step: 3 gives 0.3.
            Assert.Equal(3, game.getMusicVolume());
            Assert.Equal(0.3f, MediaPlayer.Volume, 3);
            // Down to the effects row; four Lefts bring it to 5.
            press(Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadLeft, Buttons.DPadLeft, Buttons.DPadLeft);
            Assert.Equal(5, game.getEffectsVolume());
            // The four quick presses used the instances at the earlier volumes, so none holds 0.5
            // yet.
            Assert.DoesNotContain(0.5f, soundVolumes(MenuState.MOVE_VERTICAL_SOUND));
            // A sound plays 0.2 s of wall-clock time; the quick presses before may hold all three instances.
            Thread.Sleep(300);
            // Down to the difficulty row; this move sound plays on an instance at 0.5, and Right
            // raises the difficulty one step to 3.
            press(Buttons.DPadDown, Buttons.DPadRight);
            Assert.Contains(0.5f, soundVolumes(MenuState.MOVE_VERTICAL_SOUND));
            Assert.Equal(3, game.getDifficulty());
        }

        [Fact]
        public void ControlsAndPowerupsOpenFromOptionsAndReturn()
        {
            toMainMenu();
            press(Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            // Four Downs from the first options row reach View Controls.
            press(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown);
            Assert.Same(menu.options.viewControlsLabel, focused);
            press(Buttons.A);
            Assert.Same(menu.controls.mainComponent, presented);
            press(Buttons.B);
            Assert.Same(menu.options.mainComponent, presented);
            Assert.Same(menu.options.viewControlsLabel, focused);
            // Powerups has two pages; A moves to the second page, then back to options with focus
            // on its label.
            press(Buttons.DPadDown, Buttons.A);
            Assert.Same(menu.powerups.mainComponent_1, presented);
            press(Buttons.A);
            Assert.Same(menu.powerups.mainComponent_2, presented);
            press(Buttons.A);
            Assert.Same(menu.options.mainComponent, presented);
            Assert.Same(menu.options.viewPowerupsLabel, focused);
        }
    }
}
