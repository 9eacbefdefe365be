/*
 * Returns to the main menu on activation. It shows the main menu component, moves the first menu
 * manager's focus to the start-game item and selects it. It then switches the state machine to
 * "MENU" and plays the select sound.
 */
using Starter.Menu;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Pause
{
    public class QuitActivationListener : BCGamePadActivationListener
    {
        private Game1 game;

        public QuitActivationListener(Game1 game)
        {
            this.game = game;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            MenuState menu = (MenuState)this.game.stateMachine.getState("MENU");
            menu.fadeLayout.setPresentedComponent(menu.mainMenu.mainComponent, true);
            // The current focus, if there is one, is unselected first, so only the start-game item
            // ends up selected.
            if (menu.menuManager_1.getFocused() != null)
                menu.menuManager_1.getFocused().unselect();
            menu.menuManager_1.setFocused(menu.mainMenu.startGame);
            menu.mainMenu.startGame.select();
            game.stateMachine.setState("MENU");
            menu.playSound(MenuState.SELECT_SOUND);
        }
    }
}
