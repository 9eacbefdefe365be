/*
 * One pool worker: run loops on its own thread, blocking until setTaskSync hands it a task,
 * performing the task, then releasing itself back to the pool. A worker must be taken from the
 * pool first, so isFree is false, and it holds one task at a time. release marks it free, raises
 * the pool's freeCount and signals waitingForThread. An exception ends the loop and is passed to
 * global info.
 */
using System;
using System.Linq;
using System.Threading;

using SyveVel.Util.GlobalInfo;


namespace SyveVel.Common.Threading.Pool
{
    public class BCWorkerThread
    {
        private int id;
        private BCThreadPool pool;
        public Thread thread;
        private BCSyncWorkerTask task;
        public bool isFree = true;

        private BCAutoResetEvent waitingForJob = new BCAutoResetEvent(false);

        public BCWorkerThread(BCThreadPool pool, int id)
        {
            this.pool = pool;
            this.id = id;
        }

        public void setTaskSync(BCSyncWorkerTask task)
        {
            lock (this)
            {
                // The task is set under the worker's lock, then the worker is woken and
                // task.waitIfInitiator runs on the caller's thread.
                if (isFree || this.task != null)
                {
                    throw new Exception("A worker can only perform one task after it is obtained from the pool");
                }
                this.task = task;
            }
            waitingForJob.Set();
            task.waitIfInitiator();
        }

        public void run()
        {
            try
            {
                // Threads named 0 to 3 are pinned to hardware threads 1, 3, 4 and 5; other names
                // stay unpinned.
                if (Thread.CurrentThread.Name.Equals("0"))
                {
                    Thread.CurrentThread.SetProcessorAffinity(new int[] { 1 });
                }
                else if (Thread.CurrentThread.Name.Equals("1"))
                {
                    Thread.CurrentThread.SetProcessorAffinity(new int[] { 3 });
                }
                else if (Thread.CurrentThread.Name.Equals("2"))
                {
                    Thread.CurrentThread.SetProcessorAffinity(new int[] { 4 });
                }
                else if (Thread.CurrentThread.Name.Equals("3"))
                {
                    Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });
                }

                // pool.isAlive is checked only between tasks, so a worker blocked in WaitOne stays
                // there until signaled.
                while (pool.isAlive)
                {
                    waitingForJob.WaitOne();
                    task.prepareAndPerform(this);
                    release();
                }
            }
            catch (Exception e)
            {
                BCGlobalInfo.instance.setGlobalApplicationException(e);
                BCAutoResetEvent.releaseAllUnsafe();
            }
        }

        public void release()
        {
            // isFree and freeCount change together under the pool lock; the signal comes after
            // that lock is released.
            lock (pool)
            {
                isFree = true;
                pool.freeCount++;
                lock (this)
                {
                    task = null;
                }
            }
            pool.waitingForThread.Set();
        }

        public override string ToString()
        {
            return "Worker " + id;
        }
    }
}
