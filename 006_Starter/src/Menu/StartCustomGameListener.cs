/*
 * Starts the custom game from the choose-players screen. In trial mode it shows the full-game
 * description instead, passing the choose-players screen and its first prompt. Otherwise it gives
 * the loading state a task that creates the custom game and switches to that state.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;
using Starter.Load;
using Microsoft.Xna.Framework.GamerServices;

namespace Starter.Menu
{
    public class StartCustomGameListener : BCGamePadActivationListener
    {
        MenuState menuState;

        public StartCustomGameListener(MenuState menuState)
        {
            this.menuState = menuState;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            if (Guide.IsTrialMode)
            {
                menuState.fullGameDescription.displayFullGameDescription(menuState.choosePlayers.mainComponent,
                                            menuState.choosePlayers.pressA_1, false);
            }
            else
            {
                // The task is attached to the loading state before the state machine switches to
                // LOADING.
                LoadState loadState = (LoadState)menuState.game.stateMachine.getState("LOADING");
                loadState.setLoadTask(new CustomGameLoadTask(menuState.gameCreator), "GAME");
                menuState.game.stateMachine.setState("LOADING");
                menuState.playSound(MenuState.SELECT_SOUND);
            }
        }
    }
}
