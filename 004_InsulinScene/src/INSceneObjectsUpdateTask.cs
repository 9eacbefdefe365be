/*
 * Updates every static and then every dynamic scene object. Each object goes to a pooled
 * per-object task on a free worker thread, or is updated on the calling thread when no worker is
 * free. gameTime is public and must be set before perform, because it is handed to each task.
 */
using System.Collections.Generic;
using System.Linq;

using SyveVel.Common.Threading.Pool;
using SyveVel.Util;

using Microsoft.Xna.Framework;

using Insulin.Scene.Object;

namespace Insulin.Scene
{
    public class INSceneObjectsUpdateTask<D> : BCSyncWorkerTask
    {
        /// <summary>
        /// The caller sets this before perform; every child task created in that pass gets this
        /// same value.
        /// </summary>
        public GameTime gameTime;

        private INScene<D> scene;

        //Task pool
        BCObjectPool<INSceneObjectUpdateTask<D>> objectTaskPool =
            new BCObjectPool<INSceneObjectUpdateTask<D>>(createSceneObjectUpdateTask);

        public static INSceneObjectUpdateTask<D> createSceneObjectUpdateTask()
        {
            return new INSceneObjectUpdateTask<D>();
        }

        public INSceneObjectsUpdateTask(INScene<D> scene)
        {
            this.scene = scene;
        }

        public override void perform()
        {
            for (int i = 0; i < scene.staticSceneObjects.Count; ++i)
            {
                updateSceneObject(scene.staticSceneObjects[i]);
            }

            // The dynamic list is walked node by node through Next until it returns null.
            LinkedListNode<INSceneObject<D>> node = scene.dynamicSceneObjects.First();

            //Create worker for each dynamic object
            while (node != null)
            {
                updateSceneObject(node.Value);
                node = node.Next;
            }
        }

        private void updateSceneObject(INSceneObject<D> sceneObject)
        {
            BCWorkerThread worker;

            // With a free worker, the object is handed to a pooled task bound to this parent task.
            // Otherwise it is updated right here under the same lock the task uses.
            if (BCThreadPool.instance.getWorker(out worker))
            {
                INSceneObjectUpdateTask<D> task = objectTaskPool.pop();
                task.init(this, sceneObject, objectTaskPool, gameTime);
                worker.setTaskSync(task);
            }
            else
            {
                lock (sceneObject)
                {
                    sceneObject.update(gameTime);
                }
            }
        }
    }
}
