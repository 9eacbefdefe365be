/*
 * Holds the result of one collision test: whether it hit, the value t, the corrected movement, the
 * contact point, the new plane normal and the part that was hit. copy overwrites every field from
 * another instance; the part is shared as a reference, not cloned.
 */
using System;

using Insulin.Scene.Object;

using Microsoft.Xna.Framework;

namespace Insulin.Scene.Object.Collision
{
    public class INSceneCollisionData<D>
    {
        public bool collided;
        public float t;
        public Vector3 newMovement;
        public Vector3 collisionPoint;
        public Vector3 normalOfNewPlane;
        public INScenePart<D> collisionPart;

        public void copy(INSceneCollisionData<D> reference)
        {
            this.collided = reference.collided;
            this.t = reference.t;
            this.newMovement = reference.newMovement;
            this.collisionPoint = reference.collisionPoint;
            this.normalOfNewPlane = reference.normalOfNewPlane;
            this.collisionPart = reference.collisionPart;
        }
    }
}
