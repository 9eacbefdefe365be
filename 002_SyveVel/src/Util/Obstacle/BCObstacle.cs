using Microsoft.Xna.Framework;

namespace SyveVel.Util.Obstacle
{
    /// <summary>
    /// An obstacle of a skirmish space, laid on the XZ plane. Its public fields are read in this
    /// order when it is loaded as content.
    /// </summary>
    public class BCObstacle
    {
        /// <summary>
        /// Placement of the obstacle; its translation row (M41, M43) is the centre on the plane.
        /// </summary>
        public Matrix transform;

        /// <summary>
        /// Radius of the circle around the centre that agents must keep out of.
        /// </summary>
        public float radius;

        /// <summary>
        /// Closed outline as segments from a to b, each one starting where the one before ends.
        /// </summary>
        public BCPair<Vector3, Vector3>[] perimeter;

        /// <summary>
        /// Spots an agent hiding behind the obstacle can aim at.
        /// </summary>
        public Vector3[] aimingSpots;
    }
}
