/*
 * Menu event that carries which gamepad player acted and the gesture read from that pad.
 */
using SyveVel.Util.Menu.Control.Input;
using Microsoft.Xna.Framework;

namespace SyveVel.Util.Menu.Control.Events {
    public class BCGamePadEvent : BCMenuEvent {
        public PlayerIndex playerIndex;
        public BCGamePadGesture gamepadGesture;
    }
}
