using Microsoft.Xna.Framework.Input;
using Starter;
using Starter.Match;
using Starter.Match.Blob;
using Starter.Match.Items.Homing;
using Starter.Match.Items.Powerups;
using Starter.Match.Players;
using Starter.Menu;
using Starter.Pause;
using Xunit;

namespace Tests.Starter
{
    public class PowerupTests
    {
        /// <summary>
        /// Main menu, SinglePlayer, level select (computer players shown and powerups on, as it
        /// starts), Begin: challenge 1, a 3x3x3 maze with player one (red) and a computer player (blue).
        /// </summary>
        public static LogicMatch startMatch(Game1 game)
        {
            return beginMatch(game, MenuSteps.toMainMenu(game));
        }

        public static LogicMatch beginMatch(Game1 game, MenuState menu)
        {
            StarterGame.press(game, Buttons.A);
            StarterGame.tick(game, 30);
            StarterGame.press(game, Buttons.DPadDown);
            StarterGame.press(game, Buttons.DPadDown);
            StarterGame.press(game, Buttons.DPadDown);
            Assert.Equal("YES", menu.levelSelect.usePowerups.getCurrentTexture());
            StarterGame.press(game, Buttons.A);
            LogicMatch match = StarterGame.tickUntil<LogicMatch>(game, 20);
            Assert.NotNull(match);
            return match;
        }

        [Fact]
        public void ABlobThatReachesAnItemPicksAPowerupWhoseIconRollsBeforeItIsRevealed()
        {
            Game1 game = StarterGame.start();
            LogicMatch match = startMatch(game);
            PowerupRepository repository = PowerupRepository.instance;

            // The computer player roams the maze and runs through items; a match it wins is loaded
            // again, on the loading thread, so the players are read only while the match runs.
            LogicBlob blob = null;
            bool rolled = false;
            for (int i = 0; i < 60 * 120; i++)
            {
                game.Tick();
                if (game.stateMachine.getCurrentState() != match)
                {
                    continue;
                }
                LogicBlob current = match.getPlayer(LogicMatch.BLUE_PLAYER).getBlob();
                if (current != blob)
                {
                    blob = current;
                    rolled = false;
                }
                if (blob.getPowerup() != null)
                {
                    break;
                }
                rolled |= blob.getPowerupIcon() != repository.getDefaultIcon();
            }
            Assert.True(rolled);
            Assert.Contains(blob.getPowerup(), repository.multiplayerPowerups);
            Assert.Same(blob.getPowerup().getIcon(), blob.getPowerupIcon());
        }

        [Fact]
        public void ASlipperyPowerupFiredWithXHomesOnTheSecondPlayerAndMakesItsBlobSlippery()
        {
            Game1 game = StarterGame.start();
            LogicMatch match = startMatch(game);
            Player red = match.getPlayer(LogicMatch.RED_PLAYER);
            LogicBlob blue = match.getPlayer(LogicMatch.BLUE_PLAYER).getBlob();

            // Six pickups, as items give them: the first one held, the others raise its strength to 5.
            for (int i = 0; i <= Powerup.MAX_POWERUP_STRENGTH; i++)
            {
                red.getBlob().setPowerup(PowerupRepository.instance.powerup_slippery);
            }
            StarterGame.tick(game, 90);
            Assert.Same(PowerupRepository.instance.powerup_slippery, red.getBlob().getPowerup());
            Assert.Equal(1f, blue.gerSlipperyTurnModulator());

            // X attacks player two; the homing powerup lives 24 s at strength 5.
            StarterGame.press(game, Buttons.X);
            Assert.Null(red.getBlob().getPowerup());
            for (int i = 0; i < 60 * 24 && blue.gerSlipperyTurnModulator() == 1f; i++)
            {
                game.Tick();
            }
            Assert.Equal(0.25f, blue.gerSlipperyTurnModulator());
            Assert.Same(match, game.stateMachine.getCurrentState());
        }

        [Fact]
        public void AfterTwoMatchesWithABombFiredInEachTheBombPoolHandsOutNoObjectTwice()
        {
            Game1 game = StarterGame.start();
            LogicMatch match = startMatch(game);
            for (int played = 1; played <= 2; played++)
            {
                match.getPlayer(LogicMatch.RED_PLAYER).getBlob().setPowerup(PowerupRepository.instance.powerup_bomb);
                StarterGame.tick(game, 90);
                StarterGame.press(game, Buttons.X);
                // Quit from the pause menu, then Begin again: the new match recycles the bombs.
                StarterGame.press(game, Buttons.Start);
                Assert.NotNull(StarterGame.tickUntil<PauseState>(game, 5));
                StarterGame.press(game, Buttons.DPadDown);
                StarterGame.press(game, Buttons.DPadDown);
                StarterGame.press(game, Buttons.DPadDown);
                StarterGame.press(game, Buttons.A);
                MenuState menu = StarterGame.tickUntil<MenuState>(game, 5);
                StarterGame.tick(game, 60);
                match = beginMatch(game, menu);
            }

            HomingPowerupFactory bombs = HomingPowerupRepository.instance.bombFactory;
            Assert.NotSame(bombs.getPowerup(), bombs.getPowerup());
        }
    }
}
