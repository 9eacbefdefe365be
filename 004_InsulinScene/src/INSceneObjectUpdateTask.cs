/*
 * A pooled task that updates one scene object on a worker thread while holding a lock on that
 * object, then returns itself to its pool when removed. init must run before each use, because a
 * reused instance still holds the previous object, pool and game time.
 */
using SyveVel.Common.Threading.Pool;
using SyveVel.Util;

using Microsoft.Xna.Framework;

using Insulin.Scene.Object;

namespace Insulin.Scene
{
    //Updates one scene object
    public class INSceneObjectUpdateTask<D> : BCSyncWorkerTask
    {
        private INSceneObject<D> sceneObject;
        BCObjectPool<INSceneObjectUpdateTask<D>> objectTaskPool;

        GameTime gameTime;

        /// <summary>
        /// The parameterless constructor lets the pool's factory create blank instances that init
        /// fills in later.
        /// </summary>
        public INSceneObjectUpdateTask() { }

        //Initializer
        public void init(INSceneObjectsUpdateTask<D> parentTask,
            INSceneObject<D> sceneObject,
            BCObjectPool<INSceneObjectUpdateTask<D>> objectTaskPool,
            GameTime gameTime)
        {
            base.init(parentTask);
            this.sceneObject = sceneObject;
            this.objectTaskPool = objectTaskPool;
            this.gameTime = gameTime;
        }

        public override void perform()
        {
            // INSceneObjectsUpdateTask locks on the same object in its inline path, so one object
            // is never inside update on two threads at once.
            lock (sceneObject)
            {
                sceneObject.update(gameTime);
            }
        }

        public override void onRemove()
        {
            // Once pushed back, this instance may be popped and reinitialised for another object,
            // so it must not be used after removal.
            objectTaskPool.push(this);
        }
    }
}
