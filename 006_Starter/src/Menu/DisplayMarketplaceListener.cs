/*
 * Opens the marketplace for the player of menuState's first gamepad input. Before that, it records
 * where the menu goes after a purchase. If either step throws, the no-marketplace message is shown
 * instead, pointing at the error destination menu and component.
 */
using Microsoft.Xna.Framework.GamerServices;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Control.Input;

namespace Starter.Menu
{
    public class DisplayMarketplaceListener : BCGamePadActivationListener
    {
        MenuState menuState;

        public BCComponent successNextMenu;
        public BCComponent successNextComponent;

        private BCComponent atErrorNextMenu;
        private BCComponent atErrorNextComponent;

        public DisplayMarketplaceListener(MenuState menuState, BCComponent successNextMenu, BCComponent successNextComponent, BCComponent atErrorNextMenu, BCComponent atErrorNextComponent)
        {
            this.menuState = menuState;

            this.successNextMenu = successNextMenu;
            this.successNextComponent = successNextComponent;
            this.atErrorNextMenu = atErrorNextMenu;
            this.atErrorNextComponent = atErrorNextComponent;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            try
            {
                // The success destination is stored before ShowMarketplace, so it is already set
                // when the purchase flow returns.
                menuState.setBuyNextComponent(successNextMenu, successNextComponent);
                Guide.ShowMarketplace(menuState.gamePadInput_1.getPlayerIndex());
            }
            catch
            {
                menuState.cantDisplayMarketplace.displayNoMarketplaceMessage(atErrorNextMenu, atErrorNextComponent);
            }
        }
    }
}
