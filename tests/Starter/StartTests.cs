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
            MenuState menu = MenuSteps.toMainMenu(game);
            Assert.Same(menu, game.stateMachine.getCurrentState());
        }
    }
}
