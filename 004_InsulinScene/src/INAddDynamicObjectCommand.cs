/*
 * Pooled deferred command that adds a dynamic scene object to its scene when run, then returns
 * itself to the pool; init must be called before execute.
 */
using SyveVel.Util;

using Insulin.Scene.Object.Dynamic;

namespace Insulin.Scene
{
    public class INAddDynamicObjectCommand<D> : INDynamicCommand
    {
        private INDynamicSceneObject<D> sceneObject;
        private BCObjectPool<INAddDynamicObjectCommand<D>> commandPool;

        public void init(INDynamicSceneObject<D> sceneObject, BCObjectPool<INAddDynamicObjectCommand<D>> commandPool)
        {
            this.sceneObject = sceneObject;
            this.commandPool = commandPool;
        }

        public void execute()
        {
            sceneObject.addToScene();
            // The command goes back to its pool only after the add finishes, so the pool can hand
            // it out again with fresh arguments.
            commandPool.push(this);
        }
    }
}
