/*
 * Lets any controller's A press join the choose-players screen, but only while that screen is the
 * one presented. It adds the pressing controller and plays the select sound on success, or the
 * error sound when the controller was already listed or no slot was free.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Container.LayoutManager;

namespace Starter.Menu
{
    public class JoinGameListener : BCGamePadActivationListener
    {
        private ChoosePlayers choosePlayers;

        public JoinGameListener(ChoosePlayers choosePlayers)
        {
            this.choosePlayers = choosePlayers;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            if (choosePlayers.menuState.fadeLayout.getPresentedComponent() == choosePlayers.mainComponent)
            {
                if (choosePlayers.addPlayer(menuEvent.playerIndex))
                {
                    choosePlayers.menuState.playSound(MenuState.SELECT_SOUND);
                }
                else
                {
                    choosePlayers.menuState.playSound(MenuState.ERROR_SOUND);
                }
            }
        }
    }
}
