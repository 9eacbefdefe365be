/*
 * Pooled deferred command that takes a dynamic scene object out of its scene when run, then hands
 * itself back to its pool.
 */
using SyveVel.Util;

using Insulin.Scene.Object.Dynamic;

namespace Insulin.Scene
{
    public class INRemoveDynamicObjectCommand<D> : INDynamicCommand
    {
        private INDynamicSceneObject<D> sceneObject;
        private BCObjectPool<INRemoveDynamicObjectCommand<D>> commandPool;

        public void init(INDynamicSceneObject<D> sceneObject, BCObjectPool<INRemoveDynamicObjectCommand<D>> commandPool)
        {
            this.sceneObject = sceneObject;
            this.commandPool = commandPool;
        }

        public void execute()
        {
            // The removal runs first, then the removal notification; both are called with true.
            sceneObject.removeFromSceneImpl(true);
            sceneObject.onActualSceneRemoval(true);

            commandPool.push(this);
        }
    }
}
