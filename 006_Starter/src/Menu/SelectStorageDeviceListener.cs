/*
 * A gamepad listener that asks MenuState to prompt for a storage device, passing along the options
 * menu and label it was built with. The event's gesture is ignored, so which gestures trigger this
 * depends only on where the listener is registered.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class SelectStorageDeviceListener : BCGamePadActivationListener
    {
        private MenuState menuState;
        private BCComponent optionsMenu;
        private BCComponent selectStorageLabel;

        public SelectStorageDeviceListener(MenuState menuState, BCComponent optionsMenu,
            BCComponent selectStorageLabel)
        {
            this.menuState = menuState;
            this.optionsMenu = optionsMenu;
            this.selectStorageLabel = selectStorageLabel;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            menuState.askForStorageDevice(optionsMenu, selectStorageLabel);
        }
    }
}
