using System;
using Microsoft.Xna.Framework;

namespace Insulin.Scene.Object.Collision
{
    /// <summary>
    /// This class represents a base for collision events on each scene. This class should be extended
    /// for each collision type, such as groundSurfaceCollision.
    /// </summary>
    public class INBasicCollisionEvent<D>
    {


        public INScenePart<D> partOfCalled;
        public INScenePart<D> partOfOther;
        public Vector3 collisionPoint;
        public Vector3 collidingMovement;


        /// <summary>
        /// All fields are set by the caller after construction.
        /// </summary>
        public INBasicCollisionEvent()
        {
            
        }
    }
}
