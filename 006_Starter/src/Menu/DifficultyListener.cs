/*
 * Handles left/right gamepad input on the difficulty selector. It finds the index of the displayed
 * key in difficultyKeys and steps one place within the array's bounds. It plays beep after a move
 * or aviso at either end, then passes the resulting index to game.setDifficulty. The order of the
 * array therefore decides which index the game receives.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu
{
    public class DifficultyListener : BCGamePadActivationListener
    {
        private BCTextureMultiTextComponent difficulties;
        private string[] difficultyKeys;

        private Game1 game;
        private MenuState menuState;

        public DifficultyListener(BCTextureMultiTextComponent difficulties,
            string[] difficultyKeys,
            Game1 game, MenuState menuState)
        {
            this.difficulties = difficulties;
            this.difficultyKeys = difficultyKeys;
            this.game = game;
            this.menuState = menuState;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            string current = difficulties.getCurrentMessageKey();
            // If the displayed key is not in the array, the loop leaves curIndex equal to Length,
            // so RIGHT cannot move and LEFT selects the last key.
            int curIndex;
            for (curIndex = 0; curIndex < difficultyKeys.Length; curIndex++)
            {
                if (current == difficultyKeys[curIndex])
                {
                    break;
                }
            }

            // Example with keys {A, B, C} while B is shown: RIGHT shows C and sends index 2. A
            // second RIGHT plays aviso and sends 2 again.
            if (menuEvent.gamepadGesture == BCGamePadGesture.RIGHT)
            {
                if (curIndex + 1 < difficultyKeys.Length)
                {
                    curIndex = curIndex + 1;
                    difficulties.setCurrentMessage(difficultyKeys[curIndex]);
                    menuState.playSound((int)MenuState.SoundIndexes.beep);
                }
                else
                {
                    menuState.playSound((int)MenuState.SoundIndexes.aviso);
                }
            }
            else if (menuEvent.gamepadGesture == BCGamePadGesture.LEFT)
            {
                if (curIndex - 1 > -1)
                {
                    curIndex = curIndex - 1;
                    difficulties.setCurrentMessage(difficultyKeys[curIndex]);
                    menuState.playSound((int)MenuState.SoundIndexes.beep);
                }
                else
                {
                    menuState.playSound((int)MenuState.SoundIndexes.aviso);
                }
            }

            // This runs for every activation, including blocked moves and other gestures, so the
            // game is sent the unchanged index in those cases.
            game.setDifficulty(curIndex);
        }
    }
}
