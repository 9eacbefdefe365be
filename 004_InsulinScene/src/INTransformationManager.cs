/*
 * Double-buffers an object's transform for threaded updates. Between notifyUpdateStart and
 * notifyUpdateEnd, one updater thread writes and reads the active transform while every other
 * thread reads the passive one, and the end call publishes active into passive and runs
 * onTransformEnd. forceTransform sets both and blocks setTransform until the next end, and
 * getFutureTransform computes at most once per engine update.
 */
using System;
using System.Threading;
using Insulin.Scene.Object;
using SyveVel.Common;
using Microsoft.Xna.Framework;

namespace Insulin.Scene
{
    /**
     * An object that manages a concurrent transformation in dynamic objects.
     * */
    public abstract class INTransformationManager<D> : BCNode
    {

        /**
         * operations:
         * update
         * update-end
         * */
        Matrix passiveTransform;
        /// <summary>
        /// Written only by the updater thread, and copied into passiveTransform at update end.
        /// </summary>
        Matrix activeTransform;

        /// <summary>
        /// Cached per engine update. It stays Identity until the first computation.
        /// </summary>
        private Matrix futureTransform = Matrix.Identity;

        /// <summary>
        /// Parsed from the updater thread's name, so updater threads must have integer names.
        /// </summary>
        int updaterID;
        bool updating;

        private INSceneObject<D> sceneObject;

        /// <summary>
        /// Holds the engine update number the cached future transform belongs to.
        /// </summary>
        private long updateCount = 0;

        public Vector3 userDesiredForce;
        public Vector3 userDesiredForceUV;
        public Vector3 realVelocity;

        /// <summary>
        /// Cleared in onTransformEnd, so a forced transform holds until the next update end.
        /// </summary>
        protected bool transormForced;

        public INTransformationManager(INSceneObject<D> sceneObject, Matrix transform)
        {
            this.sceneObject = sceneObject;
            this.passiveTransform = transform;
            this.activeTransform = transform;
        }

        public abstract Matrix calculateFutureTransform(GameTime gameTime);

        public abstract void onTransformEndImpl(Matrix transform);

        public void notifyUpdateStart()
        {
            lock (this)
            {
                if (updating)
                    throw new Exception("Thread " + Thread.CurrentThread.Name + " tried to update transformation manager " + this + " which was already being updated by thread " + updaterID);
                updating = true;
                // int.Parse throws if the thread name is null or not numeric, so the calling
                // thread must be named with an integer.
                updaterID = int.Parse(Thread.CurrentThread.Name);
            }
        }

        public void notifyUpdateEnd()
        {
            lock (this)
            {
                updating = false;
                // Publishes the updater's result for all readers before onTransformEnd runs,
                // inside the same lock.
                passiveTransform = activeTransform;
                onTransformEnd(passiveTransform);
            }
        }

        public Matrix getTransform()
        {
            // For example, if thread "3" is updating, then thread "3" reads active and thread "5"
            // reads passive. Unnamed threads always read passive.
            if (updating && Thread.CurrentThread.Name != null && int.Parse(Thread.CurrentThread.Name) == updaterID) return activeTransform;
            return passiveTransform;
        }

        public void forceTransform(Matrix transform)
        {

            // Both copies are set, so every thread sees the forced value at once.
            transormForced = true;
            activeTransform = transform;
            passiveTransform = transform;
        }

        public void setTransform(Matrix transform)    
        {
            // While forced, calls are silently ignored instead of checked, so the forced value
            // survives the rest of the update.
            if(transormForced) return; 
            if (updating && Thread.CurrentThread.Name != null && int.Parse(Thread.CurrentThread.Name) == updaterID)
            {
                activeTransform = transform;
            }
            else if (!updating)
                throw new Exception("Only between a notyfyUpdateStart and a notifyUpdateEnd method calls can setTransform be called");
            else throw new Exception("Only the updater thread :" + updaterID + " can call setTransform, Thread: " + Thread.CurrentThread.Name + " which did, can't");
        }

        public Matrix getFutureTransform(GameTime gameTime)
        {
            // While forced, this returns the forced transform and skips calculateFutureTransform.
            if (transormForced) return activeTransform;
            //atapa para evitar que se haga el calculo de matriz futura
            //tres veces en lugar de una (para cada parte de un mesh con manager).
            if (updateCount < INEngine.instance.currentUpdate)
            {
                updateCount = INEngine.instance.currentUpdate;
                // For example, if currentUpdate is 10 and updateCount is 9, this computes and
                // stores the value, and later calls during update 10 reuse it. If currentUpdate is
                // 0, this returns Identity.
                futureTransform =  calculateFutureTransform(gameTime);
            }
            return futureTransform;
        }

        public void onTransformEnd(Matrix transform)
        {
            this.onTransformEndImpl(transform);
            // Cleared after onTransformEndImpl, so the implementation still runs while the
            // transform counts as forced.
            transormForced = false;
        }
    }


}
