/*
 * Event object that records which scene part did the touching and whether this was the closest
 * collision.
 */
using System;

namespace Insulin.Scene.Object.Collision
{
    public class INTouchEvent<D>
    {
        private INScenePart<D> touching;
        /// <summary>
        /// Defaults to false until setClosestCollision is called.
        /// </summary>
        private bool closestCollision;

        public INTouchEvent(INScenePart<D> touching)
        {
            this.touching = touching;
        }

        public void setClosestCollision(bool isClosest)
        {
            closestCollision = isClosest;
        }

        public bool isClosestCollision()
        {
            return closestCollision;
        }

        public INScenePart<D> getTouching()
        {
            return touching;
        }
    }
}
