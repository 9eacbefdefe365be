/*
 * At the end of a custom match, switches to the menu state showing the player-choice screen. Any
 * previously focused component is unselected, focus moves to the first player's press-A prompt,
 * and that screen is reset.
 */
using Starter.Match;
using Starter.Match.Players;

namespace Starter.Menu
{
    public class ReturnToCustomGameMatchEndListener : MatchEndListener
    {
        private Game1 game;

        public ReturnToCustomGameMatchEndListener(Game1 game)
        {
            this.game = game;
        }

        public void atMatchEnd(Player winner)
        {
        	MenuState menuState = (MenuState)game.stateMachine.getState("MENU");
        	menuState.fadeLayout.setPresentedComponent(menuState.choosePlayers.mainComponent, true);
            if (menuState.menuManager_1.getFocused() != null)
            {
                menuState.menuManager_1.getFocused().unselect();
            }
            menuState.menuManager_1.setFocused(menuState.choosePlayers.pressA_1);
            menuState.choosePlayers.reset();
            game.stateMachine.setState("MENU");
        }
    }
}
