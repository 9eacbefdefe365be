/*
 * Listener that receives a BCFocusEvent through onFocus.
 */
using SyveVel.Util.Menu.Control.Events;

namespace SyveVel.Util.Menu.Control
{
    public interface BCFocusListener
    {
        void onFocus(BCFocusEvent focusEvent);
    }
}
