/*
 * Starts a challenge game from the level number shown in the level selector. That number is stored
 * on the game first. In trial mode, a number above maxTrialChallenge opens the full-game
 * description instead. Otherwise the loading state is given a challenge load task and then
 * entered.
 */
using Microsoft.Xna.Framework.GamerServices;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class StartChallengeGameListener : BCGamePadActivationListener
    {
        private MenuState menuState;
        public StartChallengeGameListener(MenuState menuState)
        {
            this.menuState = menuState;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            // This is stored before the trial check, so getCurrentChallenge on the next line reads
            // the value just selected.
            menuState.game.setCurrentChallenge(menuState.levelSelect.selectLevelNumber.getValue());
            if (Guide.IsTrialMode && menuState.game.getCurrentChallenge() > menuState.game.maxTrialChallenge)
            {
                menuState.fullGameDescription.displayFullGameDescription(menuState.mainMenu.mainComponent,
                    menuState.mainMenu.startGame, false);
                menuState.playSound(MenuState.SELECT_SOUND);
            }
            else
            {
                ((Load.LoadState)menuState.game.stateMachine.getState("LOADING")).setLoadTask(new ChallengeGameLoadTask(menuState.gameCreator),
                    "GAME");
                // setLoadTask is called before setState, so the loading state already holds its
                // task when it is entered.
                menuState.game.stateMachine.setState("LOADING");
                menuState.playSound(MenuState.SELECT_SOUND);
            }
        }
    }
}
