/*
 * Handles a gamepad activation by trying to advance the level in LevelSelect, playing the move
 * sound if the advance succeeds and the error sound if it fails.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class AddLevelListener : BCGamePadActivationListener
    {
        private LevelSelect levelSelect;
        public AddLevelListener(LevelSelect levelSelect)
        {
            this.levelSelect = levelSelect;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            if (levelSelect.advanceLevel()) {
                levelSelect.menuState.playSound(MenuState.MOVE_HORIZONTAL_SOUND);
            } else {
                levelSelect.menuState.playSound(MenuState.ERROR_SOUND);
            }
            // This runs after both outcomes, so the displayed number is reset to getLevel even
            // when the advance was refused.
            levelSelect.selectLevelNumber.setValue(levelSelect.getLevel());
        }
    }
}
