/*
 * At the end of a challenge match, a win by the red player advances the challenge counter. In
 * trial mode past the trial limit, it shows the full-game description and stops instead. When
 * storage synchronises, it loads the current challenge again through the loading state.
 */
using Starter.Match;
using Starter.Match.Players;
using Microsoft.Xna.Framework.GamerServices;
using Starter.Load;

namespace Starter.Menu
{
    public class NextChallengeMatchEndListener : MatchEndListener
    {
        private MenuState menuState;

        public NextChallengeMatchEndListener(MenuState menuState)
        {
            this.menuState = menuState;
        }
        
        public void atMatchEnd(Player winner)
        {
            //// update challenge
            if (winner.getWinMessage().Equals("RedWins"))
            {
                // For example, with trial limit 3 and current challenge 3, 4 > 3 shows the
                // description and returns without starting another match.
                if (Guide.IsTrialMode && menuState.game.getCurrentChallenge() + 1 > menuState.game.maxTrialChallenge)
                {
                    menuState.fullGameDescription.displayFullGameDescription(menuState.mainMenu.mainComponent, menuState.mainMenu.startGame, false);
                    return;
                }

                // The counter stops at maxChallenge. A loss leaves it unchanged, so the same
                // challenge is loaded again.
                if (menuState.game.getCurrentChallenge() < menuState.game.maxChallenge)
                {
                    menuState.game.setCurrentChallenge(menuState.game.getCurrentChallenge() + 1);
                }
            }

            // A new match is loaded only when synchronize returns true.
            if (GameStorageHelper.instance.synchronize(false))
            {
                LoadState loadState = (LoadState)menuState.game.stateMachine.getState("LOADING");
                loadState.setLoadTask(new ChallengeGameLoadTask(menuState.gameCreator), "GAME");
                menuState.game.stateMachine.setState("LOADING");
            }
        }
    }
}
