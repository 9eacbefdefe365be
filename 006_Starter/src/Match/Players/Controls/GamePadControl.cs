/*
 * Maps one gamepad's state to maze camera and rotation input, a target-player choice, and pause.
 * Each method reads the pad state again, so there is no state shared between calls.
 */
using SyveVel.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Starter.Match.Players.Controls
{
    public class GamePadControl : Control
    {
        private PlayerIndex playerIndex;

        public GamePadControl(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public override void getMazeData(GameTime gameTime, Vector3 front, Vector3 side, out float lookRadiusDelta, out float backOffsetDelta, out Vector3 rotationAxis, out float rotationAmmount)
        {
            GamePadState gamePad = GamePad.GetState(playerIndex);
            // Left X scales the look radius per second of frame time. Left Y is inverted and
            // scaled by 50, so Y = 0.5 over a 0.02 s frame gives a backOffsetDelta of -0.5.
            lookRadiusDelta = gamePad.ThumbSticks.Left.X * (float)gameTime.ElapsedGameTime.TotalSeconds;
            backOffsetDelta = -gamePad.ThumbSticks.Left.Y * 50.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            rotationAxis = Vector3.Zero;

            // Only the signs of the right stick choose the axis. A diagonal sums side and front
            // without normalizing, and a centred stick leaves the axis at zero.
            if(gamePad.ThumbSticks.Right.Y > 0.0f)
                rotationAxis += side;
            if(gamePad.ThumbSticks.Right.Y < 0.0f)
                rotationAxis -= side;
            if(gamePad.ThumbSticks.Right.X < 0.0f)
                rotationAxis += front;
            if(gamePad.ThumbSticks.Right.X > 0.0f)
                rotationAxis -= front;

            // The stick's magnitude gives the amount, so (0.6, 0.8) gives 1.
            rotationAmmount = new Vector2(gamePad.ThumbSticks.Right.X, gamePad.ThumbSticks.Right.Y).Length();
        }

        public override int getAttackedPlayer()
        {
            GamePadState gamePadState = GamePad.GetState(playerIndex);
            // A is checked first, so if several face buttons are held, the earliest match wins.
            // Each button returns a PlayerIndex value as an int.
            if(gamePadState.IsButtonDown(Buttons.A))
                return (int)PlayerIndex.Three;
            if(gamePadState.IsButtonDown(Buttons.B))
                return (int)PlayerIndex.One;
            if(gamePadState.IsButtonDown(Buttons.X))
                return (int)PlayerIndex.Two;
            if(gamePadState.IsButtonDown(Buttons.Y))
                return (int)PlayerIndex.Four;

            // -1 means no face button is held.
            return -1;
        }

        public override bool getPaused()
        {
            // True on every frame that Start is held, not only when it is first pressed.
            return GamePad.GetState(playerIndex).IsButtonDown(Buttons.Start);
        }

        public PlayerIndex getPlayerIndex()
        {
            return playerIndex;
        }
    }
}
