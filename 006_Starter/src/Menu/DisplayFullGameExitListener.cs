/*
 * Gamepad listener that, when activated, shows the full-game description through menuState. It
 * passes the menu and component to return to, plus true. MainMenu uses it as the trial-mode exit
 * action.
 */
using Microsoft.Xna.Framework.GamerServices;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Control.Input;

namespace Starter.Menu
{
    public class DisplayFullGameExitListener : BCGamePadActivationListener
    {
        MenuState menuState;

        private BCComponent onBuyMenu;
        private BCComponent onBuyComponent;

        /// <summary>
        /// The two components are stored unchanged and handed on at every activation.
        /// </summary>
        public DisplayFullGameExitListener(MenuState menuState, BCComponent onBuyMenu, BCComponent onBuyComponent)
        {
            this.menuState = menuState;

            this.onBuyMenu = onBuyMenu;
            this.onBuyComponent = onBuyComponent;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            menuState.fullGameDescription.displayFullGameDescription(onBuyMenu, onBuyComponent, true);
        }
    }
}
