/*
 * Units of work that form a tree, where completion bubbles up to the root. init with null makes a
 * root that takes a reset event from the pool. init with a parent adds the task to that parent's
 * children instead. prepareAndPerform runs perform on a worker, then clears the worker and calls
 * onComplete. A task finishes only when it has stopped running and has no children left. A
 * finished child removes itself from its parent and re-checks the parent, so the root's event is
 * set only after the whole tree is done. waitIfInitiator blocks on that event, and only root tasks
 * hold one.
 */
using System;
using System.Collections.Generic;
using SyveVel.Util;

namespace SyveVel.Common.Threading.Pool
{
    public abstract class BCSyncWorkerTask
    {
        public BCMonitor monitor = new BCMonitor();

        private BCSyncWorkerTask parentTask;
        private BCPooledLinkedList<BCSyncWorkerTask> childTasks=new BCPooledLinkedList<BCSyncWorkerTask>(4);
        private LinkedListNode<BCSyncWorkerTask> thisTaskNode;

        private object tasksSyncObj = new object();
        public BCAutoResetEvent waitingForCompletion;
        private static BCAutoResetEvent createEvent()
        {
            return new BCAutoResetEvent(false);
        }
        private BCObjectPool<BCAutoResetEvent> eventPool = new BCObjectPool<BCAutoResetEvent>(createEvent);

        private BCWorkerThread worker;
        private bool lockDisposed;

        public abstract void perform();

        public void init( BCSyncWorkerTask parentTask )
        {
             if( parentTask == null )
             {
                 waitingForCompletion = eventPool.pop();
                 lockDisposed = false;
             }
             else
             {
                 this.parentTask = parentTask;
                 // The node is kept so the child can later unlink itself from the parent's list.
                 thisTaskNode = parentTask.childTasks.AddFirst(this);
             }
        }

        public void waitIfInitiator()
        {
            if (waitingForCompletion != null)
            {
                waitingForCompletion.WaitOne();
            }
        }

        public void prepareAndPerform( BCWorkerThread worker )
        {
            this.worker = worker;
            perform();
            
            monitor.enter();
            this.worker = null;
            onComplete();
            monitor.exit();
           
        }
        
        public void onComplete(  )
        {
            monitor.enter();
            // A null worker means perform has returned. Both conditions must hold before the task
            // counts as finished.
            if (worker == null && childTasks.Count() == 0)
            {
                if (parentTask != null)
                {
                    // The parent's monitor is held while the child unlinks itself and the parent
                    // re-checks its own completion.
                    parentTask.monitor.enter();
                    parentTask.childTasks.Remove(thisTaskNode);
                    onRemove();
                    parentTask.onComplete();
                    parentTask.monitor.exit();
                }
                else
                {
                    // Setting the event wakes waitIfInitiator. The event then goes back to the
                    // pool.
                    waitingForCompletion.Set();
                    eventPool.push(waitingForCompletion);
                    lockDisposed = true;
                }

                onFinish();
            }
            monitor.exit();

        }

        public virtual void onRemove()
        {

        }

        public virtual void onFinish()
        {

        }
    }
}
