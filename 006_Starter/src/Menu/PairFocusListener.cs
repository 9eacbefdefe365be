/*
 * Mirrors focus changes onto a second component: when the watched component gains focus its pair
 * is selected, and when it loses focus the pair is unselected, so the two highlight together.
 */
using SyveVel.Util.Menu;
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Events;

namespace Starter.Menu
{
    public class PairFocusListener : BCFocusListener
    {
        private BCComponent pair;

        public PairFocusListener(BCComponent pair)
        {
            this.pair = pair;
        }

        public void onFocus(BCFocusEvent focusEvent)
        {
            if (focusEvent.focused)
            {
                pair.select();
            }
            else
            {
                pair.unselect();
            }
        }
    }
}
