/*
 * Pooled deferred command that removes one dynamic object part from the scene when run, then
 * returns itself to its pool.
 */
using SyveVel.Util;

using Insulin.Scene.Object.Dynamic;

namespace Insulin.Scene
{
    public class INRemoveDynamicPartCommand<D> : INDynamicCommand
    {
        private INDynamicSceneObjectPart<D> scenePart;
        private BCObjectPool<INRemoveDynamicPartCommand<D>> commandPool;

        public void init(INDynamicSceneObjectPart<D> scenePart, BCObjectPool<INRemoveDynamicPartCommand<D>> commandPool)
        {
            this.scenePart = scenePart;
            this.commandPool = commandPool;
        }

        public void execute()
        {
            // Only the part is removed; its owning object is not touched here.
            scenePart.removeFromSceneImpl(true);

            commandPool.push(this);
        }
    }
}
