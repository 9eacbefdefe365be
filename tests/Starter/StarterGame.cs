using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Starter;

namespace Tests.Starter
{
    /// <summary>
    /// Drives Game1 through the stand-in: Tick runs one frame of 1/60 s, the pad is player one's.
    /// </summary>
    public static class StarterGame
    {
        public static Game1 start()
        {
            ProgramFolder.use("Starter");
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            return new Game1();
        }

        /// <summary>
        /// Ticks until the current state is of type S, for at most the given wall-clock seconds
        /// (loading runs on its own thread); gives that state, or null.
        /// </summary>
        public static S tickUntil<S>(Game1 game, double seconds) where S : State
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                game.Tick();
                Thread.Sleep(1);
                if (game.stateMachine != null && game.stateMachine.getCurrentState() is S)
                {
                    return (S)game.stateMachine.getCurrentState();
                }
            }
            return null;
        }

        /// <summary>
        /// Holds the buttons down for a few frames, then lets them go for a few more.
        /// </summary>
        public static void press(Game1 game, params Buttons[] buttons)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
            tick(game, 3);
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            tick(game, 3);
        }

        public static void tick(Game1 game, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                game.Tick();
            }
        }
    }
}
