/*
 * Mirrors focus changes onto the level selector's main component: it is selected when focus
 * arrives and unselected when focus leaves.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class FocusListener : BCFocusListener
    {
        private LevelSelect levelSelect;
        public FocusListener(LevelSelect levelSelect)
        {
            this.levelSelect = levelSelect;
        }

        public void onFocus(BCFocusEvent focusEvent)
        {
            // Only the event's focused flag decides the branch; no other state is checked.
            if (focusEvent.focused)
            {
                levelSelect.mainComponent.select();
            }
            else 
            {
                levelSelect.mainComponent.unselect();
            }
        }

    }
}
