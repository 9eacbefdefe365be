/*
 * Static vector helpers for billboard frames and random directions, sharing one Random instance.
 */
using System;
using Microsoft.Xna.Framework;
using SyveVel.Environment.Camera;
using SyveVel.Common;

namespace Starter.Match.Util
{
    public class TransformsUtil
    {
        private static Random random = new Random();

        #region info methods
        /// <summary>
        /// Builds a frame at the maze-transformed position whose direction points from the camera
        /// toward the object.
        /// </summary>
        public static Matrix getFacingTransform(Vector3 position, Matrix mazeTransform, BCCamera camera)
        {
            position = Vector3.Transform(position, mazeTransform);
            Vector3 direction = position - camera.position;
            direction.Normalize();

            Vector3 up = camera.up;
            Vector3 left = Vector3.Cross(up, direction);
            // Recomputing up from direction and left makes it perpendicular to direction, so the
            // frame's axes are mutually orthogonal.
            up = Vector3.Cross(direction, left);

            return BCMathUtil.createChangeOfFrame(position, direction, up);
        }

        public static Vector3 getRandomPerpendicular(Vector3 direction)
        {
            Vector3 randomVector = getRandomVector();
            // Redraws while the random vector is almost parallel to direction, where the cross
            // product would be near zero. This assumes direction has unit length.
            while (1 - Math.Abs(Vector3.Dot(direction, randomVector)) < BCMathUtil.EPSILON) {
                randomVector = getRandomVector();
            }

            // The result is not normalized, and its length is the sine of the angle between the
            // two vectors.
            return Vector3.Cross(direction, randomVector);
        }

        public static Vector3 getRandomVector()
        {
            // Each component is 0.5 minus a value in [0, 1), so it lies in (-0.5, 0.5] before
            // normalizing.
            Vector3 randomVector = new Vector3(
                (float)(0.5 - random.NextDouble()),
                (float)(0.5 - random.NextDouble()),
                (float)(0.5 - random.NextDouble())
            );

            randomVector.Normalize();

            return randomVector;
        }
        #endregion
    }
}
