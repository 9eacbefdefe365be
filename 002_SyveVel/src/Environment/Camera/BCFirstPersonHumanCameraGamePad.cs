/*
 * Drives a first-person camera from player one's gamepad. The sticks, shoulder buttons and D-pad
 * give forward, strafe, upward and look amounts. These are passed to the base camera's update
 * together with a derived speed and the frame's elapsed seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Camera
{
    public class BCFirstPersonHumanCameraGamePad : BCFirstPersonHumanCamera
    {
        public BCFirstPersonHumanCameraGamePad(Vector3 look, Vector3 position, float fov, float aspect, float zNear, float zFar): base(look, position, fov, aspect, zNear, zFar)
        {
        }

        public override void update(GameTime gameTime)
        {
            // Camera forward velocity
            float forward = 0.0f;
            // Camera strafing velocity
            float strafe = 0.0f;
            // Camera upward velocity
            float upward = 0.0f;

            // Vertical look movement
            float y = 0.0f;
            // Horizontal look movement
            float x = 0.0f;
            float speed = 5.0f;

            GamePadState gps = GamePad.GetState(PlayerIndex.One);

            forward = gps.ThumbSticks.Left.Y;
            strafe = gps.ThumbSticks.Left.X;

            // Look deltas are 2.5 per second times stick deflection times elapsed time; the
            // vertical one is negated, so pushing the stick up gives a negative y.
            y = -gps.ThumbSticks.Right.Y * 2.5f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            x = gps.ThumbSticks.Right.X * 2.5f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (gps.IsButtonDown(Buttons.RightShoulder))
            {
                upward += 0.5f;
            }

            if (gps.IsButtonDown(Buttons.LeftShoulder))
            {
                upward -= 0.5f;
            }

            // D-pad and shoulder buttons add 0.5 on top of the stick values, so a full stick plus
            // D-pad up gives forward 1.5.
            if (gps.IsButtonDown(Buttons.DPadUp))
            {
                forward += 0.5f;
            }

            if (gps.IsButtonDown(Buttons.DPadDown))
            {
                forward -= 0.5f;
            }

            if (gps.IsButtonDown(Buttons.DPadRight))
            {
                strafe += 0.5f;
            }

            if (gps.IsButtonDown(Buttons.DPadLeft))
            {
                strafe -= 0.5f;
            }

            // Speed grows with total input: full left stick forward alone gives 5 * 1 * 10 = 50,
            // and no input gives 0.
            speed *= (Math.Abs(forward) + Math.Abs(strafe) + Math.Abs(upward)) * 10.0f;

            update(forward, upward, strafe, y, x, speed, (float)gameTime.ElapsedGameTime.TotalSeconds);
        }
    }
}
