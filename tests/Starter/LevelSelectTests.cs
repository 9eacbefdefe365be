/*
 * Opens the level select with a saved challenge of 5, steps the challenge number down and up,
 * toggles its options and checks that Begin past the trial's last challenge shows the full-game
 * description. The saves are deleted before and after the test.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Starter;
using Starter.Menu;
using Xunit;

namespace Tests.Starter
{
    public class LevelSelectTests : IDisposable
    {
        public LevelSelectTests()
        {
            MenuSteps.deleteSaves();
        }

        public void Dispose()
        {
            MenuSteps.deleteSaves();
        }

        [Fact]
        public void MovesBetweenTheChallengesUpToTheSavedOneSetsTheOptionsAndKeepsTheTrialLimit()
        {
            Game1 game;
            MenuState menu = MenuSteps.toMainMenu(out game);
            game.setCurrentChallenge(5); // as won challenges leave it
            MenuSteps.go(game, Buttons.A);
            LevelSelect levelSelect = menu.levelSelect;
            MenuSteps.shows(menu, levelSelect.mainComponent, levelSelect.selectLevelMessage);
            Assert.Equal(5, levelSelect.selectLevelNumber.getValue());
            // By the time the level select is shown, the save file holds the challenge.
            Assert.Contains("<challenge>5</challenge>", File.ReadAllText(MenuSteps.SAVES + "/Starter2.xml"));

            int[] shown = new int[10];
            for (int i = 0; i < shown.Length; i++)
            {
                StarterGame.press(game, i < 5 ? Buttons.DPadLeft : Buttons.DPadRight);
                shown[i] = levelSelect.selectLevelNumber.getValue();
            }
            // Five Lefts from 5 stop at 1, and five Rights stop at 5, the saved challenge.
            Assert.Equal(new[] { 4, 3, 2, 1, 1, 2, 3, 4, 5, 5 }, shown);

            // A toggles an option: once on View AI gives NO, twice on Powerups comes back to YES.
            MenuSteps.go(game, Buttons.DPadDown, Buttons.A, Buttons.DPadDown, Buttons.A, Buttons.A);
            Assert.Equal("NO", levelSelect.viewAIPlayers.getCurrentTexture());
            Assert.Equal("YES", levelSelect.usePowerups.getCurrentTexture());

            // Challenge 5 is past the trial's last (4): Begin shows the full game instead of loading.
            MenuSteps.go(game, Buttons.DPadDown, Buttons.A);
            Assert.Same(menu.fullGameDescription.mainComponent, menu.fadeLayout.getPresentedComponent());
            Assert.Same(menu, game.stateMachine.getCurrentState());
        }
    }
}
