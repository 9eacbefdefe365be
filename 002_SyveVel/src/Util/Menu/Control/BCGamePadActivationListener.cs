/*
 * Listener that receives a BCGamePadEvent through onActivation.
 */
using SyveVel.Util.Menu.Control.Events;

namespace SyveVel.Util.Menu.Control
{
    public interface BCGamePadActivationListener
    {
        void onActivation(BCGamePadEvent menuEvent);
    }
}
