/*
 * Resumes the match on activation by switching the state machine to "GAME", then plays the select
 * sound through the "MENU" state, which must cast to MenuState.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;
using Starter.Menu;

namespace Starter.Pause
{
    public class ContinueActivationListener : BCGamePadActivationListener
    {
        private Game1 game;

        public ContinueActivationListener(Game1 game)
        {
            this.game = game;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            game.stateMachine.setState("GAME");
            MenuState menu = (MenuState)this.game.stateMachine.getState("MENU");
            menu.playSound(MenuState.SELECT_SOUND);
        }
    }
}
