/*
 * Gamepad listener that lowers one maze dimension by one, never below its minimum, playing a move
 * sound or an error sound. It then always recomputes the total size shown from x*y*z.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;
using SyveVel.Util.Menu.Texture;

namespace Starter.Menu
{
    public class SubstractSizeListener : BCGamePadActivationListener
    {
        private BCTextureNumberComponent numberComponent;
        private CustomGame customGame;
        private int minimumValue;

        public SubstractSizeListener(BCTextureNumberComponent numberComponent, CustomGame customGame, int minimumValue)
        {
            this.numberComponent = numberComponent;
            this.customGame = customGame;
            this.minimumValue = minimumValue;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            // Lowering makes no check against the challenge limit. At the minimum the value is
            // kept, so with minimum 2 and value 2 only the error sound plays, but the total is
            // still refreshed below.
            if (numberComponent.getValue() > minimumValue)
            {
                numberComponent.setValue(numberComponent.getValue() - 1);
                customGame.menuState.playSound(MenuState.MOVE_HORIZONTAL_SOUND);
            }
            else
            {
                customGame.menuState.playSound(MenuState.ERROR_SOUND);
            }
            int total = customGame.sizeX.getValue() * customGame.sizeY.getValue() * customGame.sizeZ.getValue();
            customGame.totalSize.setValue(total);
        }
    }
}
