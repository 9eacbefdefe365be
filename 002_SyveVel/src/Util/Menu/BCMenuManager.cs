/*
 * Tracks which menu component has focus and routes game pad gestures to it, reusing one focus
 * event and one game pad event object for every call while holding a lock on the manager.
 */
using SyveVel.Util.Menu.Control;
using SyveVel.Util.Menu.Control.Input;
using SyveVel.Util.Menu.Control.Events;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;


namespace SyveVel.Util.Menu
{
    public class BCMenuManager
    {
        private BCComponent focused;
        /// <summary>
        /// The old component is sent focused false before the new one is sent focused true, with
        /// the same event object changed in between; the new component is fired on without a null
        /// check.
        /// </summary>
        public void setFocused(BCComponent focused)
        {
            lock (this)
            {
                focusEvent.menuManager = this;
                if (this.focused != null)
                {
                    focusEvent.focused = false;
                    this.focused.fireFocusEvent(focusEvent);
                }

                this.focused = focused;
                focusEvent.focused = true;
                focused.fireFocusEvent(focusEvent);
            }
        }

        public BCComponent getFocused()
        {
            return focused;
        }

        private BCFocusEvent focusEvent = new BCFocusEvent();
        private BCGamePadEvent gamePadEvent = new BCGamePadEvent();
        /// <summary>
        /// Only the focused component receives the gesture, so setFocused must have been called
        /// first.
        /// </summary>
        public void fireGamePadAction(PlayerIndex playerIndex, BCGamePadGesture gesture)
        {
            lock (this)
            {
                gamePadEvent.gamepadGesture = gesture;
                gamePadEvent.menuManager = this;
                gamePadEvent.playerIndex = playerIndex;
                focused.fireGamePadActivationEvent(gamePadEvent);
            }
        }
    }
}
