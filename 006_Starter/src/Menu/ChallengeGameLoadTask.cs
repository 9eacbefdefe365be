/*
 * Load task whose load call builds a single-player challenge match through the supplied
 * GameCreator.
 */
using Starter.Load;

namespace Starter.Menu
{
    public class ChallengeGameLoadTask : LoadTask
    {
        private GameCreator gameCreator;

        public ChallengeGameLoadTask(GameCreator gameCreator)
        {
            this.gameCreator = gameCreator;
        }

        public void load()
        {
            gameCreator.createSinglePlayerGame();
        }
    }
}
