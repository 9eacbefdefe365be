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

        /// <summary>
        /// Steps the selected challenge forward. Sound 0 confirms the step, and sound 4 plays when
        /// the level cannot advance. The displayed number is refreshed either way.
        /// </summary>
        public void onActivation(BCGamePadEvent menuEvent)
        {
            if (levelSelect.advanceLevel()) {
                levelSelect.menuState.playSound(0);
            } else {
                levelSelect.menuState.playSound(4);
            }
            levelSelect.selectLevelNumber.setValue(levelSelect.getLevel());
        }
    }
}
