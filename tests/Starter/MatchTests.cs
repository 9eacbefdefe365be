using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Starter;
using Starter.Load;
using Starter.Match;
using Starter.Match.Blob;
using Starter.Match.Players;
using Starter.Menu;
using Xunit;

namespace Tests.Starter
{
    /// <summary>
    /// Challenge and custom matches from the menus to their end. Without a thumbstick the human
    /// blob stays on its start corner, so a test that needs the human to win steers it home with
    /// the solve powerup's own auto-move and holds the computer blob with the bomb's.
    /// </summary>
    public class MatchTests
    {
        [Fact]
        public void ChallengeWonByTheHumanIsRaisedSavedAndLoaded()
        {
            Game1 game = toMenu();
            LogicMatch match = startChallenge(game);
            Assert.Equal(3, match.getPlayer(LogicMatch.RED_PLAYER).getMaze().nodeMaze.Length);
            LogicBlob red = match.getPlayer(LogicMatch.RED_PLAYER).getBlob();
            Vector3 start = red.getPosition();
            // The right stick tilts the maze one way, then the other, and gravity rolls the blob
            // off its corner (along x, the corner's only way out) on one of the two tilts.
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, new Vector2(1, 0), 0, 0));
            StarterGame.tick(game, 60);
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, new Vector2(-1, 0), 0, 0));
            StarterGame.tick(game, 120);
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            Assert.NotEqual(start, red.getPosition());

            steerHome(match);
            Assert.True(tickWhile(game, () => game.stateMachine.getCurrentState() == match, 60 * 60));
            Assert.Equal(2, game.getCurrentChallenge());
            // The next challenge is loaded: challenge-2 is 4 cells along x.
            Assert.NotNull(StarterGame.tickUntil<LogicMatch>(game, 10));
            Assert.Equal(4, match.getPlayer(LogicMatch.RED_PLAYER).getMaze().nodeMaze.Length);
            // The raised challenge was saved: loading the save brings it back.
            game.setCurrentChallenge(1);
            GameStorageHelper.instance.synchronize(true);
            Assert.Equal(2, game.getCurrentChallenge());
            MenuSteps.deleteSaves();
        }

        [Fact]
        public void TrialStopsAfterTheLastTrialChallengeWithTheFullGameDescription()
        {
            Game1 game = toMenu();
            game.setCurrentChallenge(game.maxTrialChallenge);
            LogicMatch match = startChallenge(game);
            steerHome(match);
            MenuState menu = (MenuState)game.stateMachine.getState(Game1.MENU);
            Assert.NotNull(StarterGame.tickUntil<MenuState>(game, 20));
            StarterGame.tick(game, 60);
            Assert.Same(menu.fullGameDescription.mainComponent, menu.fadeLayout.getPresentedComponent());
            Assert.Equal(game.maxTrialChallenge, game.getCurrentChallenge());
            MenuSteps.deleteSaves();
        }

        [Fact]
        public void CustomMatchEndsBackOnTheChoosePlayersScreen()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                Game1 game = toMenu();
                MenuState menu = (MenuState)game.stateMachine.getCurrentState();
                // Custom, then down the rows to Next, then A on the choose-players screen.
                StarterGame.press(game, Buttons.DPadDown);
                StarterGame.press(game, Buttons.A);
                StarterGame.tick(game, 60);
                for (int i = 0; i < 6; i++)
                {
                    StarterGame.press(game, Buttons.DPadDown);
                }
                StarterGame.press(game, Buttons.A);
                StarterGame.tick(game, 60);
                StarterGame.press(game, Buttons.A);
                LogicMatch match = StarterGame.tickUntil<LogicMatch>(game, 10);
                Assert.NotNull(match);
                Assert.Null(match.getPlayer(LogicMatch.GREEN_PLAYER));
                Assert.Equal(menu.customGame.sizeX.getValue(), match.getPlayer(LogicMatch.RED_PLAYER).getMaze().nodeMaze.Length);

                // The human stays on its corner; the computer player finds its way out and wins.
                List<Player> gotOut = new List<Player>();
                Assert.True(tickWhile(game, () => noteWhoIsOut(match, gotOut) && game.stateMachine.getCurrentState() == match, 60 * 120));
                Assert.Equal(new[] { match.getPlayer(LogicMatch.BLUE_PLAYER) }, gotOut);
                Assert.Same(menu, StarterGame.tickUntil<MenuState>(game, 10));
                Assert.Same(menu.choosePlayers.mainComponent, menu.fadeLayout.getPresentedComponent());
                Assert.Same(menu.choosePlayers.pressA_1, menu.menuManager_1.getFocused());
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                MenuSteps.deleteSaves();
            }
        }

        /// <summary>
        /// Starts the game on a fresh save and gives the main menu once storage is set up.
        /// </summary>
        internal static Game1 toMenu()
        {
            MenuSteps.deleteSaves();
            Game1 game;
            MenuSteps.toMainMenu(out game);
            return game;
        }

        /// <summary>
        /// Single player, Begin on the level select (at the current challenge), and the match.
        /// </summary>
        private static LogicMatch startChallenge(Game1 game)
        {
            StarterGame.press(game, Buttons.A);
            StarterGame.tick(game, 60);
            for (int i = 0; i < 3; i++)
            {
                StarterGame.press(game, Buttons.DPadDown);
            }
            StarterGame.press(game, Buttons.A);
            LogicMatch match = StarterGame.tickUntil<LogicMatch>(game, 10);
            Assert.NotNull(match);
            return match;
        }

        private static void steerHome(LogicMatch match)
        {
            match.getPlayer(LogicMatch.BLUE_PLAYER).getBlob().setBombed(100);
            match.getPlayer(LogicMatch.RED_PLAYER).getBlob().solve(100);
        }

        /// <summary>
        /// Adds each player whose blob is out of the maze (where its win is called) to the list; always true, so
        /// that a tickWhile condition can note it every frame.
        /// </summary>
        internal static bool noteWhoIsOut(LogicMatch match, List<Player> players)
        {
            for (int i = 0; match.getPlayer(i) != null; i++)
            {
                Player player = match.getPlayer(i);
                if (!players.Contains(player) && Vector3.DistanceSquared(player.getBlob().getPosition(), player.getBlob().getDestination()) < 25)
                {
                    players.Add(player);
                }
            }
            return true;
        }

        /// <summary>
        /// Ticks while the condition holds, at most the given frames; tells whether it stopped
        /// holding.
        /// </summary>
        internal static bool tickWhile(Game1 game, Func<bool> condition, int frames)
        {
            for (int i = 0; i < frames && condition(); i++)
            {
                game.Tick();
            }
            return !condition();
        }
    }
}
