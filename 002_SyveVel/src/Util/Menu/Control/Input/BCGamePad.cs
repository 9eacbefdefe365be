/*
 * Gamepad gestures detect press edges per player. isActive reports true only on the call where a
 * button is first seen down, then stays false until a call sees the button up again. The
 * down-flags live in the gesture instance, and the instances below are static and shared. Polling
 * one instance twice in a frame for the same player therefore yields true at most once. A combined
 * gesture owns one private gesture per button and is active when any of them reports a new press.
 * Its own name is the key components use for activation listeners.
 */
using SyveVel.Util.Menu.Control.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace SyveVel.Util.Menu.Control.Input
{
    public class BCGamePadGesture
    {
        /// <summary>
        /// Directional gestures fire from either the D-pad or the left thumbstick, under the names
        /// "UP", "DOWN", "LEFT" and "RIGHT".
        /// </summary>
        public static BCGamePadGesture UP = new BCCombinedGamePadGesture("UP", Buttons.DPadUp, Buttons.LeftThumbstickUp);
        public static BCGamePadGesture DOWN = new BCCombinedGamePadGesture("DOWN", Buttons.DPadDown, Buttons.LeftThumbstickDown);
        public static BCGamePadGesture LEFT = new BCCombinedGamePadGesture("LEFT", Buttons.DPadLeft, Buttons.LeftThumbstickLeft);
        public static BCGamePadGesture RIGHT = new BCCombinedGamePadGesture("RIGHT", Buttons.DPadRight, Buttons.LeftThumbstickRight);

        /// <summary>
        /// The name strings here are the keys that components register activation listeners under,
        /// so they must stay distinct across gestures.
        /// </summary>
        public static BCGamePadGesture LEFT_THUMBSTICK_UP = new BCGamePadGesture(Buttons.LeftThumbstickUp, "leftThumbstichUp");
        public static BCGamePadGesture LEFT_THUMBSTICK_DOWN = new BCGamePadGesture(Buttons.LeftThumbstickDown, "leftThumbstichDown");
        public static BCGamePadGesture LEFT_THUMBSTICK_LEFT = new BCGamePadGesture(Buttons.LeftThumbstickLeft, "leftThumbstichLeft");
        public static BCGamePadGesture LEFT_THUMBSTICK_RIGHT = new BCGamePadGesture(Buttons.LeftThumbstickRight, "leftThumbstichRight");

        public static BCGamePadGesture RIGHT_THUMBSTICK_UP = new BCGamePadGesture(Buttons.RightThumbstickUp, "rightThumbstichUp");
        public static BCGamePadGesture RIGHT_THUMBSTICK_DOWN = new BCGamePadGesture(Buttons.RightThumbstickDown, "rightThumbstichDown");
        public static BCGamePadGesture RIGHT_THUMBSTICK_LEFT = new BCGamePadGesture(Buttons.RightThumbstickLeft, "rightThumbstichLeft");
        public static BCGamePadGesture RIGHT_THUMBSTICK_RIGHT = new BCGamePadGesture(Buttons.RightThumbstickRight, "rightThumbstichRight");

        public static BCGamePadGesture DPAD_UP = new BCGamePadGesture(Buttons.DPadUp, "DPadUp");
        public static BCGamePadGesture DPAD_DOWN = new BCGamePadGesture(Buttons.DPadDown, "DPadDown");
        public static BCGamePadGesture DPAD_LEFT = new BCGamePadGesture(Buttons.DPadLeft, "DPadLeft");
        public static BCGamePadGesture DPAD_RIGHT = new BCGamePadGesture(Buttons.DPadRight, "DPadRight");

        public static BCGamePadGesture A = new BCGamePadGesture(Buttons.A, "A");
        public static BCGamePadGesture B = new BCGamePadGesture(Buttons.B, "B");
        public static BCGamePadGesture X = new BCGamePadGesture(Buttons.X, "X");
        public static BCGamePadGesture Y = new BCGamePadGesture(Buttons.Y, "Y");
        public static BCGamePadGesture LEFT_SHOULDER = new BCGamePadGesture(Buttons.LeftShoulder, "leftShoulder");
        public static BCGamePadGesture LEFT_TRIGGER = new BCGamePadGesture(Buttons.LeftTrigger, "leftTrigger");
        public static BCGamePadGesture RIGHT_SHOULDER = new BCGamePadGesture(Buttons.RightShoulder, "rightShoulder");
        public static BCGamePadGesture RIGHT_TRIGGER = new BCGamePadGesture(Buttons.RightTrigger, "rightTrigger");
        public static BCGamePadGesture BACK = new BCGamePadGesture(Buttons.Back, "back");
        public static BCGamePadGesture BIG_BUTTON = new BCGamePadGesture(Buttons.BigButton, "bigButton");
        public static BCGamePadGesture START = new BCGamePadGesture(Buttons.Start, "start");

        private Buttons button;
        private string gestureName;
        /// <summary>
        /// One press-state flag per PlayerIndex value, so each controller tracks its own edges.
        /// </summary>
        private bool wasButtonDown1 = false;
        private bool wasButtonDown2 = false;
        private bool wasButtonDown3 = false;
        private bool wasButtonDown4 = false;

        internal BCGamePadGesture(Buttons button, string gestureName)
        {
            this.button = button;
            this.gestureName = gestureName;
        }

        /// <summary>
        /// Any index other than One, Two or Three reads the fourth flag.
        /// </summary>
        private bool getWasButtonDown(PlayerIndex player)
        {
            if (player == PlayerIndex.One)
            {
                return wasButtonDown1;
            }
            else if (player == PlayerIndex.Two)
            {
                return wasButtonDown2;
            }
            else if (player == PlayerIndex.Three)
            {
                return wasButtonDown3;
            }
            return wasButtonDown4;
        }
        /// <summary>
        /// Only the flag that matches the player index is written; the other three keep their
        /// state.
        /// </summary>
        private void setWasButtonDown(PlayerIndex player, bool wasButtonDown)
        {
            if (player == PlayerIndex.One)
            {
                wasButtonDown1 = wasButtonDown;
            }
            
            if (player == PlayerIndex.Two)
            {
                wasButtonDown2 = wasButtonDown;
            }

            if (player == PlayerIndex.Three)
            {
                wasButtonDown3 = wasButtonDown;
            }

            if (player == PlayerIndex.Four)
            {
                wasButtonDown4 = wasButtonDown;
            }
        }

        /// <summary>
        /// Trace for one player: frame 1 button down, flag false → flag set, returns true; frame 2
        /// still down → false; frame 3 up → flag cleared, false; frame 4 down → true again.
        /// </summary>
        public virtual bool isActive(GamePadState gamePad, PlayerIndex player)
        {
            if (gamePad.IsButtonDown(button) && !getWasButtonDown(player))
            {
                setWasButtonDown(player, true);
                return true;
            }
            // Only a frame that sees the button released clears the flag, so holding the button
            // counts as a single activation.
            if (gamePad.IsButtonUp(button))
            {
                setWasButtonDown(player, false);
            }
            return false;
        }
        public virtual String getGestureName()
        {
            return gestureName;
        }
    }
    public class BCCombinedGamePadGesture : BCGamePadGesture
    {
        private BCGamePadGesture[] gestures;

        /// <summary>
        /// getGestureName returns the outer name; the inner gestures get null names and serve only
        /// for edge detection.
        /// </summary>
        internal BCCombinedGamePadGesture(String gestureName, params Buttons[] buttons)
            : base(Buttons.BigButton, gestureName)
        {
            gestures = new BCGamePadGesture[buttons.Length];
            for (int i = 0; i < gestures.Length; i++)
            {
                // Each button gets its own inner gesture, so each keeps separate per-player flags.
                gestures[i] = new BCGamePadGesture(buttons[i], null);
            }
        }

        public override bool isActive(GamePadState gamePad, PlayerIndex player)
        {
            for (int i = 0; i < gestures.Length; i++)
            {
                // Returns at the first inner gesture reporting a new press; the inner gestures
                // after it are not polled on that call.
                if (gestures[i].isActive(gamePad, player))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
