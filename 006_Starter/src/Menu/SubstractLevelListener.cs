/*
 * Handles a gamepad activation by trying to step the level in LevelSelect back, playing the move
 * sound if that succeeds and the error sound if it fails.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class SubstractLevelListener : BCGamePadActivationListener
    {
        private LevelSelect levelSelect;
        public SubstractLevelListener(LevelSelect levelSelect)
        {
            this.levelSelect = levelSelect;
        }

        public void onActivation(BCGamePadEvent menuEvent)
        {
            if (levelSelect.reverseLevel()) {
                levelSelect.menuState.playSound(MenuState.MOVE_HORIZONTAL_SOUND);
            } else {
                levelSelect.menuState.playSound(MenuState.ERROR_SOUND);
            }
            // This runs after both outcomes, so the displayed number is reset to getLevel even
            // when the step back was refused.
            levelSelect.selectLevelNumber.setValue(levelSelect.getLevel());
        }
    }
}
