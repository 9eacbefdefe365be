using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Starter;
using Starter.Match;
using Starter.Match.Blob;
using Starter.Match.Items.Homing;
using Starter.Match.Items.Powerups;
using Starter.Match.Players;
using Starter.Menu;
using SyveVel.Util;
using SyveVel.Util.Sort.Graph;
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
            // On a fresh save, so the match is challenge 1's.
            MenuSteps.deleteSaves();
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
                MenuState menu = MenuSteps.quitMatch(game);
                StarterGame.tick(game, 60);
                match = beginMatch(game, menu);
            }

            HomingPowerupFactory bombs = HomingPowerupRepository.instance.bombFactory;
            Assert.NotSame(bombs.getPowerup(), bombs.getPowerup());
        }

        /// <summary>
        /// Gives player one the powerup at the given strength, as items do, and fires it with X.
        /// </summary>
        private static void fire(Game1 game, Player red, Powerup powerup, int strength)
        {
            for (int i = 0; i <= strength; i++)
            {
                red.getBlob().setPowerup(powerup);
            }
            StarterGame.tick(game, 90);
            StarterGame.press(game, Buttons.X);
            Assert.Null(red.getBlob().getPowerup());
        }

        private static Vector3 startOf(Player player)
        {
            return player.getMaze().mazeGraph.getNode(player.getStart()).getData().position;
        }

        /// <summary>
        /// Length of the way through the maze from the node the player's blob heads for to its end.
        /// </summary>
        private static float routeLength(Player player)
        {
            bool found;
            float cost;
            player.getMaze().performImmediateSearch(player.getBlob().getCurrentEndNode(), player.getEnd(), new BCPooledLinkedList<BCGraphEdge<float>>(), out found, out cost);
            return cost;
        }

        [Fact]
        public void SpeedBoostsTheFirersBlobForItsTimeAndSolveDrivesItToItsEnd()
        {
            Game1 game = StarterGame.start();
            LogicMatch match = startMatch(game);
            LogicBlob red = match.getPlayer(LogicMatch.RED_PLAYER).getBlob();
            // The computer's blob is held, so that only player one can end the match.
            match.getPlayer(LogicMatch.BLUE_PLAYER).getBlob().setBombed(100);

            // Strength 0: 4 s of boost, the last second fading out.
            fire(game, match.getPlayer(LogicMatch.RED_PLAYER), PowerupRepository.instance.powerup_speed, 0);
            Assert.Equal(1f, red.gerSpeedBoostModulator());
            StarterGame.tick(game, 60 * 4);
            Assert.Equal(0f, red.gerSpeedBoostModulator());

            // A solve at strength 5 drives the blob 12 s along its way out, with the pad left alone.
            Player player = match.getPlayer(LogicMatch.RED_PLAYER);
            Assert.Equal(startOf(player), red.getPosition());
            float before = routeLength(player);
            fire(game, player, PowerupRepository.instance.powerup_solve, Powerup.MAX_POWERUP_STRENGTH);
            StarterGame.tick(game, 60 * 12);
            Assert.True(routeLength(player) < before);
            MenuSteps.deleteSaves();
        }

        [Fact]
        public void ABombFreezesTheComputersBlobAndARewindDrivesItBackToItsStart()
        {
            Game1 game = StarterGame.start();
            LogicMatch match = startMatch(game);
            Player red = match.getPlayer(LogicMatch.RED_PLAYER);
            Player blue = match.getPlayer(LogicMatch.BLUE_PLAYER);

            // Strength 5: frozen for 17.5 s once hit.
            Assert.True(MatchTests.tickWhile(game, () => blue.getBlob().getPosition() == startOf(blue), 60 * 5));
            fire(game, red, PowerupRepository.instance.powerup_bomb, Powerup.MAX_POWERUP_STRENGTH);
            Assert.True(standsStill(game, blue.getBlob()));

            // A rewind overrides the bomb and drives the frozen blob back.
            Assert.True(Vector3.Distance(blue.getBlob().getPosition(), startOf(blue)) > 0.01f);
            fire(game, red, PowerupRepository.instance.powerup_rewind, Powerup.MAX_POWERUP_STRENGTH);
            Assert.True(MatchTests.tickWhile(game, () => Vector3.Distance(blue.getBlob().getPosition(), startOf(blue)) > 0.01f, 60 * 36));
        }

        [Fact]
        public void ADomainFiredByTheComputerHandsPlayerOnesControlsToIt()
        {
            Game1 game = StarterGame.start();
            LogicMatch match = startMatch(game);
            Player red = match.getPlayer(LogicMatch.RED_PLAYER);

            // With the pad left alone player one's blob stays on its start corner until the
            // computer, which fires what it holds, steers it. At strength 5 the domain lives 24 s
            // and its control lasts 18 s; that steering does not always take the blob off its
            // corner, so the computer gets up to three.
            Assert.Equal(startOf(red), red.getBlob().getPosition());
            for (int fired = 0; fired < 3 && Vector3.Distance(red.getBlob().getPosition(), startOf(red)) < 1; fired++)
            {
                for (int i = 0; i <= Powerup.MAX_POWERUP_STRENGTH; i++)
                {
                    match.getPlayer(LogicMatch.BLUE_PLAYER).getBlob().setPowerup(PowerupRepository.instance.powerup_domain);
                }
                Assert.True(MatchTests.tickWhile(game, () => match.getPlayer(LogicMatch.BLUE_PLAYER).getBlob().getPowerup() == PowerupRepository.instance.powerup_domain, 60 * 10));
                MatchTests.tickWhile(game, () => Vector3.Distance(red.getBlob().getPosition(), startOf(red)) < 1, 60 * 42);
            }
            Assert.True(Vector3.Distance(red.getBlob().getPosition(), startOf(red)) >= 1);
        }

        /// <summary>
        /// Whether the blob stands still for 4 s within 24 s; the computer's own steering never holds
        /// it that long.
        /// </summary>
        private static bool standsStill(Game1 game, LogicBlob blob)
        {
            int still = 0;
            Vector3 last = blob.getPosition();
            for (int i = 0; i < 60 * 24 && still < 60 * 4; i++)
            {
                game.Tick();
                still = blob.getPosition() == last ? still + 1 : 0;
                last = blob.getPosition();
            }
            return still == 60 * 4;
        }
    }
}
