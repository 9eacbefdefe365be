/*
 * Drives the custom-game and choose-players screens with simulated pad presses, from the main menu
 * to either the full-game description (in trial) or a started match (in the full game). xUnit
 * builds a new instance for each test, so the constructor and Dispose delete the saves around
 * every test, and Dispose also turns trial mode back on after the second test switches it off.
 * MenuSteps and StarterGame supply the shared steps, and pressOn stands in for the other players'
 * pads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Starter;
using Starter.Match;
using Starter.Menu;
using Xunit;

namespace Tests.Starter
{
    public class CustomGameTests : IDisposable
    {
        public CustomGameTests()
        {
            MenuSteps.deleteSaves();
        }

        public void Dispose()
        {
            // Set back here rather than in the test, so trial mode is restored even when an assert
            // fails.
            Guide.SimulateTrialMode = true;
            MenuSteps.deleteSaves();
        }

        [Fact]
        public void SetsTheCustomGameThenChoosesPlayersThenShowsTheFullGameInTrial()
        {
            Game1 game;
            MenuState menu = MenuSteps.toMainMenu(out game);
            // Set before Custom opens; the asserted maximum of 54 is what the screen shows at
            // challenge 2.
            game.setCurrentChallenge(2);
            // Down moves focus from Start Game to Custom, and A opens it.
            MenuSteps.go(game, Buttons.DPadDown, Buttons.A);
            CustomGame custom = menu.customGame;
            MenuSteps.shows(menu, custom.mainComponent, custom.firstComponent);
            Assert.Equal(54, custom.maximumSize.getValue());

            // Players 2 -> 3; size 3x3x3 -> 4x3x3, then 4x4x3, and 4x4x4 = 64 is past the maximum.
            MenuSteps.go(game, Buttons.DPadRight, Buttons.DPadDown, Buttons.DPadRight, Buttons.DPadDown, Buttons.DPadRight,
                Buttons.DPadDown, Buttons.DPadRight, Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.A);
            // Trace: Right raises players 2 to 3, then each Down and Right grows x to 4 (36) and y
            // to 4 (48), but z to 4 would give 64 > 54, so z stays 3; the two A presses turn View
            // AI and Powerups from YES to NO.
            Assert.Equal(3, custom.numberOfPlayers.getValue());
            Assert.Equal(new[] { 4, 4, 3, 48 }, new[] { custom.sizeX.getValue(), custom.sizeY.getValue(), custom.sizeZ.getValue(), custom.totalSize.getValue() });
            Assert.Equal("NO", custom.viewAIPlayers.getCurrentTexture());
            Assert.Equal("NO", custom.usePowerups.getCurrentTexture());

            // The sixth row below the players row is Next.
            MenuSteps.go(game, Buttons.DPadDown, Buttons.A);
            MenuSteps.shows(menu, menu.choosePlayers.mainComponent, menu.choosePlayers.pressA_1);
            MenuSteps.go(game, Buttons.A);
            // In trial, A on the choose-players screen presents the full-game description and the
            // state stays the menu, so no match loads.
            Assert.Same(menu.fullGameDescription.mainComponent, menu.fadeLayout.getPresentedComponent());
            Assert.Same(menu, game.stateMachine.getCurrentState());
        }

        [Fact]
        public void PadsJoinAndLeaveTheChosenPlayersAndTheFullGameStartsTheMatch()
        {
            Guide.SimulateTrialMode = false; // Dispose sets it back
            Game1 game;
            MenuState menu = MenuSteps.toMainMenu(out game);
            // Two Rights raise the players from 2 to 4.
            MenuSteps.go(game, Buttons.DPadDown, Buttons.A, Buttons.DPadRight, Buttons.DPadRight);
            Assert.Equal(4, menu.customGame.numberOfPlayers.getValue());
            MenuSteps.go(game, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            ChoosePlayers choose = menu.choosePlayers;
            MenuSteps.shows(menu, choose.mainComponent, choose.pressA_1);

            pressOn(game, PlayerIndex.Two, Buttons.A);
            pressOn(game, PlayerIndex.Three, Buttons.A);
            pressOn(game, PlayerIndex.Two, Buttons.B);
            pressOn(game, PlayerIndex.Four, Buttons.A);
            pressOn(game, PlayerIndex.Four, Buttons.A);
            // Trace: pads two and three join slots 2 and 3, pad two leaves and pad three moves up
            // to slot 2, and pad four takes slot 3; its second A adds no duplicate, so slot 4 is
            // still AI.
            Assert.Equal(new[] { "PLAYER_3", "PLAYER_4", "AI" },
                new[] { choose.background2.getCurrentTexture(), choose.background3.getCurrentTexture(), choose.background4.getCurrentTexture() });
            PlayerIndex player;
            bool ai;
            // Index 1 is the slot shown by background2.
            choose.getExtraPlayer(1, out player, out ai);
            Assert.Equal(PlayerIndex.Three, player);
            Assert.False(ai);
            choose.getExtraPlayer(3, out player, out ai);
            Assert.True(ai);

            // Player one's A starts the match.
            StarterGame.press(game, Buttons.A);
            Assert.NotNull(StarterGame.tickUntil<LogicMatch>(game, 10));
        }

        /// <summary>
        /// Another player's pad: connected while it presses, then as it was (not connected).
        /// </summary>
        private static void pressOn(Game1 game, PlayerIndex player, Buttons button)
        {
            // A state with a button down counts as a connected pad; three frames let the menu see
            // the press before the pad goes back to not connected, so the next press reads as new.
            GamePad.SetState(player, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button));
            StarterGame.tick(game, 3);
            GamePad.SetState(player, new GamePadState());
            StarterGame.tick(game, 3);
        }
    }
}
