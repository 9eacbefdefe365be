using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Starter;
using Starter.Match;
using Starter.Match.Players;
using Starter.Menu;
using Starter.Pause;
using Xunit;

namespace Tests.Starter
{
    public class PauseTests
    {
        [Fact]
        public void StartPausesTheMatchContinueResumesTheSameMatchAndQuitReturnsToTheMainMenu()
        {
            Game1 game = StarterGame.start();
            LogicMatch match = PowerupTests.startMatch(game);
            Player red = match.getPlayer(LogicMatch.RED_PLAYER);
            Player blue = match.getPlayer(LogicMatch.BLUE_PLAYER);
            // Lets the match run a while before pausing.
            StarterGame.tick(game, 150);

            StarterGame.press(game, Buttons.Start);
            // Null would mean the pause state was not reached within 5 ticks.
            Assert.NotNull(StarterGame.tickUntil<PauseState>(game, 5));
            // Paused, the computer player's blob stands still.
            Vector3 position = blue.getBlob().getPosition();
            StarterGame.tick(game, 60);
            Assert.Equal(position, blue.getBlob().getPosition());

            // Continue is focused first.
            StarterGame.press(game, Buttons.A);
            // The same instance: resuming keeps the match rather than building a new one.
            Assert.Same(match, StarterGame.tickUntil<LogicMatch>(game, 5));
            Assert.Same(red, match.getPlayer(LogicMatch.RED_PLAYER));
            Assert.Same(blue, match.getPlayer(LogicMatch.BLUE_PLAYER));
            // and the match runs on from where it stood.
            for (int i = 0; i < 60 * 10 && blue.getBlob().getPosition() == position; i++)
            {
                game.Tick();
            }
            Assert.NotEqual(position, blue.getBlob().getPosition());

            StarterGame.tick(game, 30);
            MenuState menu = MenuSteps.quitMatch(game);
            Assert.NotNull(menu);
            Assert.Same(menu.mainMenu.startGame, menu.menuManager_1.getFocused());
            Assert.Same(menu.mainMenu.mainComponent, menu.fadeLayout.getPresentedComponent());
        }
    }
}
