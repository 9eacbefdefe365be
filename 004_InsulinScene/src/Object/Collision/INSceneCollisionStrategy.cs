/*
 * Tests two scene parts for collision under an id, given a movement and an optional plane normal,
 * and writes the results into the collision data.
 */
using Microsoft.Xna.Framework;
using SyveVel.Util;
using SyveVel.Util.Sort.Octree;
using Insulin.Scene.Object.Collision;

namespace Insulin.Scene.Object.Collision {
    public interface INSceneCollisionStrategy<D> {
        void doTest(int collisionId, INScenePart<D> part_1, INScenePart<D> part_2, 
                Vector3 movement, bool usePlane, Vector3 normalOfPlane, INSceneCollisionData<D> collisionData);
    }
}
