using Microsoft.Xna.Framework;
using Starter.Match.Blob;
using Starter.Match.Maze;
using SyveVel.Environment.Camera;

namespace Starter.Match.Players
{
    /// <summary>
    /// A commander deffines if and how a blob can rotate the maze.
    /// </summary>
    public abstract class Commander
    {
        /// <summary>
        /// Calculates the transform of the maze.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="camera">The camera used to calculate direction.</param>
        /// <param name="maze">The maze.</param>
        /// <param name="lastTransform">The transform at the previous frame.</param>
        /// <param name="myBlob">The blob being controled.</param>
        /// <param name="lookRadiusDelta">The change in the radius used to calculate the camera position.</param>
        /// <param name="backOffsetDelta">The change in teh back offset sued to calculate te camera possition.</param>
        /// <param name="rotationAxis">The axis on which the maze will rotate.</param>
        /// <param name="rotationAmmount">The ammount of rotation.</param>
        public abstract void getMazeTransform(GameTime gameTime, BCCamera camera, LogicMaze maze, LogicBlob myBlob, Matrix lastTransform, out float lookRadiusDelta, out float backOffsetDelta, out Vector3 rotationAxis, out float rotationAmmount, out float maxRotationAmmount);

        /// <summary>
        /// Gets the player attacked this frame.
        /// </summary>
        /// <returns></returns>
        public abstract int getAttackedPlayer();

        /// <summary>
        /// Returns true if the commander is currently pausing the game. False otherwise.
        /// </summary>
        /// <returns></returns>
        public virtual bool getPaused()
        {
            // By default a commander never pauses; only commanders driven by a player override
            // this.
            return false;
        }

        /// <summary>
        /// Called when a gesture used to control the player was released.
        /// </summary>
        public virtual void onControledRelease()
        {
        }
    }
}
