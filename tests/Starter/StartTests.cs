using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Starter.Menu;
using Starter.Presentation;
using Xunit;

namespace Tests.Starter
{
    public class StartTests
    {
        [Fact]
        public void LoadsThenWaitsOnThePresentationUntilStartThenShowsTheMainMenu()
        {
            var game = StarterGame.start();
            Assert.NotNull(StarterGame.tickUntil<PresentationState>(game, 30));
            // Without Start the presentation screens go round (30 s of game time) and the menu never comes.
            StarterGame.tick(game, 60 * 30);
            Assert.IsType<PresentationState>(game.stateMachine.getCurrentState());
            MenuState menu = null;
            for (int i = 0; i < 60 && menu == null; i++)
            {
                StarterGame.press(game, Buttons.Start);
                menu = StarterGame.tickUntil<MenuState>(game, 1);
            }
            Assert.NotNull(menu);
        }
    }
}
