/*
 * Turns a Control's input into maze-rotation data for a match blob, giving the control camera axes
 * flattened onto the horizontal plane. Attack-target and pause queries go straight to the same
 * control.
 */
using System;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Camera;
using Starter.Match.Blob;
using Starter.Match.Maze;
using Starter.Match.Players.Controls;
namespace Starter.Match.Players
{
   public class HumanCommander : Commander {
        private const float MAX_ROTATION_MODULATOR = 2f;
        private Control control;

        public HumanCommander(Control control)
        {
            this.control = control;
        }

        public override void getMazeTransform(GameTime gameTime, BCCamera camera, LogicMaze maze, LogicBlob myBlob, Matrix lastMazeTransform,
            out float lookRadiusDelta, out float backOffsetDelta, out Vector3 rotationAxis, out float rotationAmmount, out float maxRotationAmmount)
        {
            // Y is zeroed and the vector renormalized so the control gets a horizontal direction,
            // e.g. look (0.6, -0.8, 0) becomes (0.6, 0, 0), then (1, 0, 0).
            Vector3 tLook = camera.look;
            tLook.Y = 0;
            tLook.Normalize();
            Vector3 tRight = camera.right;
            tRight.Y = 0f;
            tRight.Normalize();

            control.getMazeData(gameTime, tLook, tRight, 
                out lookRadiusDelta, out backOffsetDelta,
                out rotationAxis, out rotationAmmount);

            // The cap is twice this frame's requested rotation, e.g. 0.5 gives 1.
            maxRotationAmmount = MAX_ROTATION_MODULATOR * rotationAmmount;
         }

        public override int getAttackedPlayer()
        {
            return control.getAttackedPlayer();
        }

        public override bool getPaused()
        {
            return control.getPaused();
        }

        public Control getControl()
        {
            return this.control;
        }
    }
}
