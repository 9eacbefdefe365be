/*
 * Counterpart to joining: while the choose-players screen is presented, a B press removes the
 * pressing controller from the extra players. It plays the back sound if the controller was listed
 * and the error sound if it was not.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class LeaveGameListener : BCGamePadActivationListener
    {
        private ChoosePlayers choosePlayers;

        public LeaveGameListener(ChoosePlayers choosePlayers)
        {
            this.choosePlayers = choosePlayers;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            if (choosePlayers.menuState.fadeLayout.getPresentedComponent() == choosePlayers.mainComponent)
            {
                if (choosePlayers.removePlayer(menuEvent.playerIndex))
                {
                    choosePlayers.menuState.playSound(MenuState.BACK_SOUND);
                }
                else
                {
                    choosePlayers.menuState.playSound(MenuState.ERROR_SOUND);
                }
            }
        }
    }
}
