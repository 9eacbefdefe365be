using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Common;
using SyveVel.Environment.Terrain;

namespace SyveVel.Environment.Camera
{
    /// <summary>
    /// Camera class used mainly for virtual humans first person 
    /// </summary>
    public class BCFirstPersonHumanCamera : BCCamera
    {
        /// <summary>
        /// When this is null, update moves freely and does not follow the ground.
        /// </summary>
        private BCWalkable walkable;
        /// <summary>
        /// This is the eye height added above the ground height returned by the walkable.
        /// </summary>
        private float height;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="look">Camera's look vector</param>
        /// <param name="position">Camera's position vector</param>
        /// <param name="fov">Camera's field of view angle. In radians</param>
        /// <param name="aspect">Camera's aspect distance. width / height</param>
        /// <param name="zNear">The camera's near geometry clipping distance.</param>
        /// <param name="zFar">The camera's far geometry clipping distance.</param>
        public BCFirstPersonHumanCamera(Vector3 look, Vector3 position,
               float fov, float aspect, float zNear, float zFar)
                : base (Vector3.Cross(Vector3.Up, look), Vector3.Cross(look, Vector3.Cross(Vector3.Up, look)), look, 
                        position, fov, aspect, zNear, zFar)
        {
        }

        /// <summary>
        /// Updates the camera vectors for first person movement
        /// </summary>
        /// <param name="dForward">moving forward term</param>
        /// <param name="dJump">jumping term</param>
        /// <param name="dStrafe">lateral movement term</param>
        /// <param name="pitch">head pitch movement term</param>
        /// <param name="yAngle">y angle movement term</param>
        /// <param name="speed">movement speed</param>
        /// <param name="time">frame time</param>
        public void update(float dForward, float dJump, float dStrafe,
            float pitch, float yAngle, float speed, float time)
        {
            // The movement terms are combined and then normalised, so diagonal input is not
            // faster. A zero vector is left unnormalised to avoid NaN.
            Vector3 dir = look * dForward + up * dJump + right * dStrafe;
            if (!BCMathUtil.eq(dir.Length(), 0))
                dir.Normalize();

            Vector3 newPos = position + dir * speed * time;

            Vector3 diff;
            if (walkable != null)
            {
                // The target point is first snapped to the ground to find the direction along the
                // surface.
                walkable.getHeight(ref newPos);

                Vector3 groundPos = position;
                groundPos.Y -= height;
                diff = newPos - groundPos;
                // If the ground-projected step is near zero, position is left unchanged. This also
                // covers the case where no input was given.
                if (diff.Length() > BCMathUtil.EPSILON)
                {
                    // The step is re-normalised along the slope so the speed stays the same on
                    // inclines, then snapped to the ground again.
                    diff.Normalize();
                    newPos = groundPos + diff * speed * time;
                    walkable.getHeight(ref newPos);

                    position = newPos;
                    // For example, with a ground height of 2 and a height of 1.7, the eye ends up
                    // at Y = 3.7.
                    position.Y += height;
                }
            }
            else
                position = newPos;

            // Pitch rotates about the current right vector, so right is unchanged. Yaw is then
            // applied about world Y and turns all three vectors.
            Matrix tempMatrix = Matrix.CreateFromAxisAngle(right, pitch);
            look = Vector3.Transform(look, tempMatrix);
            up = Vector3.Transform(up, tempMatrix);

            tempMatrix = Matrix.CreateRotationY(yAngle);
            look = Vector3.Transform(look, tempMatrix);
            up = Vector3.Transform(up, tempMatrix);
            right = Vector3.Transform(right, tempMatrix);
        }

        public void attachWalkable(BCWalkable walkable, float height)
        {
            this.walkable = walkable;
            this.height = height;
        }
    }
}
