/*
 * Gamepad listener for one maze dimension. It raises the value, checks the new x*y*z volume
 * against the current challenge times sizePerLevel, and either shows the new total or rolls the
 * value back.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu
{
    public class AddSizeListener : BCGamePadActivationListener
    {
        private BCTextureNumberComponent numberComponent;
        private CustomGame customGame;

        public AddSizeListener(BCTextureNumberComponent numberComponent, CustomGame customGame)
        {
            this.numberComponent = numberComponent;
            this.customGame = customGame;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            // The value is raised before the product is taken, so the check sees the new size. For
            // example, raising z from 3 to 4 in a 3x3 maze gives 36, which is kept only if the
            // limit is at least 36.
            numberComponent.setValue(numberComponent.getValue() + 1);
            int total = customGame.sizeX.getValue() * customGame.sizeY.getValue() * customGame.sizeZ.getValue();
            if (total <= customGame.menuState.game.getCurrentChallenge() * customGame.menuState.game.sizePerLevel)
            {
                customGame.totalSize.setValue(total);
                customGame.menuState.playSound(MenuState.MOVE_HORIZONTAL_SOUND);
            }
            else
            {
                numberComponent.setValue(numberComponent.getValue() - 1);
                customGame.menuState.playSound(MenuState.ERROR_SOUND);
            }
        }
    }
}
