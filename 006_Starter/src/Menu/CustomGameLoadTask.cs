/*
 * Load task whose load step asks the held game creator to build a custom game.
 * StartCustomGameListener hands it to the loading state.
 */
using Starter.Load;

namespace Starter.Menu
{
    public class CustomGameLoadTask : LoadTask
    {
        GameCreator gameCreator;

        public CustomGameLoadTask(GameCreator gameCreator)
        {
            this.gameCreator = gameCreator;
        }

        #region LoadTask Members

        public void load()
        {
            gameCreator.createCustomGame();
        }

        #endregion
    }
}
