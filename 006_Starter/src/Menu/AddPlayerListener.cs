/*
 * Gamepad listener that raises a player-count number by one per activation, capped at 4. It plays
 * a move sound on success and an error sound when the count is already 4 or more.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu
{
    public class AddPlayerListener : BCGamePadActivationListener
    {
        private BCTextureNumberComponent playersComponent;
        MenuState menuState;

        public AddPlayerListener(BCTextureNumberComponent playersComponent, MenuState menuState)
        {
            this.playersComponent = playersComponent;
            this.menuState = menuState;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            // A value of 3 becomes 4, and at 4 the value stays and only the error sound plays.
            if (playersComponent.getValue() < 4)
            {
                playersComponent.setValue(playersComponent.getValue() + 1);
                menuState.playSound(MenuState.MOVE_HORIZONTAL_SOUND);
            }
            else
            {
                menuState.playSound(MenuState.ERROR_SOUND);
            }
        }
    }
}
