// Stand-in for XNA Framework 3.1: gamepads and keyboards. Player one's pad and keyboard are the console while
// Game.Run() runs; players two to four are not connected.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32,
        LeftShoulder = 256, RightShoulder = 512, BigButton = 2048, A = 4096, B = 8192, X = 16384, Y = 32768,
        LeftThumbstickLeft = 2097152, RightTrigger = 4194304, LeftTrigger = 8388608,
        RightThumbstickUp = 16777216, RightThumbstickDown = 33554432, RightThumbstickRight = 67108864,
        RightThumbstickLeft = 134217728, LeftThumbstickUp = 268435456, LeftThumbstickDown = 536870912,
        LeftThumbstickRight = 1073741824
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick) : this()
        {
            Left = leftThumbstick; Right = rightThumbstick;
        }
        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadState
    {
        private const float Threshold = 0.5f;
        private Buttons buttons;
        private GamePadThumbSticks thumbSticks;
        private bool connected;

        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            connected = true;
            thumbSticks = new GamePadThumbSticks(leftThumbStick, rightThumbStick);
            this.buttons = 0;
            foreach (Buttons button in buttons) this.buttons |= button;
            // Sticks and triggers pushed past half way also press their virtual buttons.
            if (leftThumbStick.Y > Threshold) this.buttons |= Buttons.LeftThumbstickUp;
            if (leftThumbStick.Y < -Threshold) this.buttons |= Buttons.LeftThumbstickDown;
            if (leftThumbStick.X < -Threshold) this.buttons |= Buttons.LeftThumbstickLeft;
            if (leftThumbStick.X > Threshold) this.buttons |= Buttons.LeftThumbstickRight;
            if (rightThumbStick.Y > Threshold) this.buttons |= Buttons.RightThumbstickUp;
            if (rightThumbStick.Y < -Threshold) this.buttons |= Buttons.RightThumbstickDown;
            if (rightThumbStick.X < -Threshold) this.buttons |= Buttons.RightThumbstickLeft;
            if (rightThumbStick.X > Threshold) this.buttons |= Buttons.RightThumbstickRight;
            if (leftTrigger > Threshold) this.buttons |= Buttons.LeftTrigger;
            if (rightTrigger > Threshold) this.buttons |= Buttons.RightTrigger;
        }

        public bool IsConnected { get { return connected; } }
        public GamePadThumbSticks ThumbSticks { get { return thumbSticks; } }
        public bool IsButtonDown(Buttons button) { return (buttons & button) == button; }
        public bool IsButtonUp(Buttons button) { return (buttons & button) != button; }
    }

    public static class GamePad
    {
        private static readonly GamePadState[] states = { Released(), new GamePadState(), new GamePadState(), new GamePadState() };

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            lock (states) return states[(int)playerIndex];
        }

        /// <summary>Stand-in only: sets what GetState answers for a player (the console reader and tests use it).</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            lock (states) states[(int)playerIndex] = state;
        }

        internal static GamePadState Released()
        {
            return new GamePadState(new Vector2(0, 0), new Vector2(0, 0), 0, 0);
        }
    }

    public enum Keys
    {
        Back = 8, Enter = 13, Escape = 27, Space = 32, Left = 37, Up = 38, Right = 39, Down = 40,
        A = 65, S = 83, X = 88, Y = 89
    }

    public struct KeyboardState
    {
        private Keys[] pressed;
        public KeyboardState(params Keys[] keys) { pressed = (Keys[])keys.Clone(); }
        public bool IsKeyDown(Keys key) { return pressed != null && Array.IndexOf(pressed, key) >= 0; }
    }

    public static class Keyboard
    {
        private static readonly KeyboardState[] states = new KeyboardState[4];

        public static KeyboardState GetState() { return GetState(PlayerIndex.One); }

        public static KeyboardState GetState(PlayerIndex playerIndex)
        {
            lock (states) return states[(int)playerIndex];
        }

        /// <summary>Stand-in only: sets what GetState answers for a player (the console reader and tests use it).</summary>
        public static void SetState(PlayerIndex playerIndex, KeyboardState state)
        {
            lock (states) states[(int)playerIndex] = state;
        }
    }

    /// <summary>
    /// Reads standard input (a terminal or a redirected stream) on a background thread and presses player one's
    /// buttons, sticks and keys for 0.2 s per key, one key after another: arrows: DPad; Enter or space: A; Backspace: B;
    /// x, y: X, Y; s: Start; Escape: Back; i j k l: left thumbstick up, left, down, right; t f g h: right thumbstick
    /// up, left, down, right; q, e: left and right shoulder. a, s, x and y also press their key on the keyboard.
    /// </summary>
    internal static class ConsoleInput
    {
        private static Thread thread;

        internal static void Start()
        {
            if (thread != null) return;
            thread = new Thread(Read) { IsBackground = true, Name = "Console input" };
            thread.Start();
        }

        private static void Read()
        {
            try
            {
                if (!Console.IsInputRedirected)
                {
                    while (true) Press(Console.ReadKey(true).Key);
                }
                int c;
                while ((c = Console.In.Read()) >= 0)
                {
                    if (c == 27 && Console.In.Peek() == '[')
                    {
                        Console.In.Read();
                        switch (Console.In.Read())
                        {
                            case 'A': Press(ConsoleKey.UpArrow); break;
                            case 'B': Press(ConsoleKey.DownArrow); break;
                            case 'C': Press(ConsoleKey.RightArrow); break;
                            case 'D': Press(ConsoleKey.LeftArrow); break;
                        }
                    }
                    else if (c == '\n' || c == '\r') Press(ConsoleKey.Enter);
                    else if (c == 127) Press(ConsoleKey.Backspace);
                    else if (c < 128 && Enum.IsDefined(typeof(ConsoleKey), (int)char.ToUpperInvariant((char)c)))
                        Press((ConsoleKey)char.ToUpperInvariant((char)c));
                }
            }
            catch (InvalidOperationException) { } // no console to read
            catch (System.IO.IOException) { }
        }

        private static void Press(ConsoleKey key)
        {
            Buttons button = 0;
            Keys keyboardKey = 0;
            Vector2 left = new Vector2(0, 0), right = new Vector2(0, 0);
            switch (key)
            {
                case ConsoleKey.UpArrow: button = Buttons.DPadUp; keyboardKey = Keys.Up; break;
                case ConsoleKey.DownArrow: button = Buttons.DPadDown; keyboardKey = Keys.Down; break;
                case ConsoleKey.LeftArrow: button = Buttons.DPadLeft; keyboardKey = Keys.Left; break;
                case ConsoleKey.RightArrow: button = Buttons.DPadRight; keyboardKey = Keys.Right; break;
                case ConsoleKey.Enter: button = Buttons.A; keyboardKey = Keys.Enter; break;
                case ConsoleKey.Spacebar: button = Buttons.A; keyboardKey = Keys.Space; break;
                case ConsoleKey.Backspace: button = Buttons.B; keyboardKey = Keys.Back; break;
                case ConsoleKey.Escape: button = Buttons.Back; keyboardKey = Keys.Escape; break;
                case ConsoleKey.X: button = Buttons.X; keyboardKey = Keys.X; break;
                case ConsoleKey.Y: button = Buttons.Y; keyboardKey = Keys.Y; break;
                case ConsoleKey.S: button = Buttons.Start; keyboardKey = Keys.S; break;
                case ConsoleKey.A: keyboardKey = Keys.A; break;
                case ConsoleKey.I: left = new Vector2(0, 1); break;
                case ConsoleKey.J: left = new Vector2(-1, 0); break;
                case ConsoleKey.K: left = new Vector2(0, -1); break;
                case ConsoleKey.L: left = new Vector2(1, 0); break;
                case ConsoleKey.T: right = new Vector2(0, 1); break;
                case ConsoleKey.F: right = new Vector2(-1, 0); break;
                case ConsoleKey.G: right = new Vector2(0, -1); break;
                case ConsoleKey.H: right = new Vector2(1, 0); break;
                case ConsoleKey.Q: button = Buttons.LeftShoulder; break;
                case ConsoleKey.E: button = Buttons.RightShoulder; break;
                default: return;
            }
            GamePad.SetState(PlayerIndex.One, new GamePadState(left, right, 0, 0, button));
            Keyboard.SetState(PlayerIndex.One, new KeyboardState(keyboardKey));
            Thread.Sleep(200);
            GamePad.SetState(PlayerIndex.One, GamePad.Released());
            Keyboard.SetState(PlayerIndex.One, new KeyboardState());
            // A short gap, so that the same key typed twice is seen as two presses.
            Thread.Sleep(50);
        }
    }
}
