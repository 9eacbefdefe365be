/*
 * A fixed set of worker threads, handed out to callers one at a time. Callers ask for any free
 * worker (index -1) or for one by index. The blocking getWorker waits on waitingForThread while
 * none is available. The out overloads try once, under a lock. A worker that is handed out has
 * isFree cleared and freeCount lowered by one. init terminates any previous instance before
 * creating a new one.
 */
using System.Threading;

namespace SyveVel.Common.Threading.Pool
{
    public class BCThreadPool
    {
        public static BCThreadPool instance;

        private BCWorkerThread[] workers;
        public int freeCount;
        public bool[] waiting;
        public bool isAlive = true;
        public BCAutoResetEvent waitingForThread = new BCAutoResetEvent(false);

        public static void init(int threadCount)
        {
            terminate();
            instance = new BCThreadPool(threadCount);
        }

        public static void terminate()
        {
            if (instance != null)
            {
                instance.kill();
            }
        }

        /// <summary>
        /// Interrupts every worker thread (this runtime has no Thread.Abort); a worker waiting for
        /// or running a task is cut off rather than finished.
        /// </summary>
        private void kill()
        {
            for (int i = 0; i < workers.Length; i++)
            {
                workers[i].thread.Interrupt();
            }
        }

        public int getPoolSize()
        {
            return workers.Length;
        }

        private BCThreadPool(int threadCount)
        {
            threadCount = 4;
            freeCount = threadCount;
            waiting = new bool[threadCount];
            workers = new BCWorkerThread[threadCount];
            for (int i = 0; i < threadCount; i++)
            {
                workers[i] = new BCWorkerThread(this, i);
                workers[i].thread = new Thread(workers[i].run);
                // Each thread is named after its index in workers.
                workers[i].thread.Name = "" + i;
                workers[i].thread.Start();
            }
        }

        /// <summary>
        /// True means the request cannot be served now: no worker is free for index -1, or the
        /// chosen worker is busy.
        /// </summary>
        private bool getThreadCondition(int index)
        {
            if (index == -1)
            {
                return freeCount == 0;
            }
            else
            {
                return workers[index].isFree == false;
            }
        }

        public BCWorkerThread getWorker(int index)
        {
            BCWorkerThread resultThread=null;

            while (resultThread == null)
            {
                // This check runs outside the lock, so the claim below re-checks it under the
                // lock. Another caller may take the worker first, in which case the loop waits
                // again.
                while (getThreadCondition(index))
                {
                    waitingForThread.WaitOne();
                }

                lock (this)
                {
                    // The loop tests the out value, not the returned flag, so it keeps going until
                    // a worker is actually obtained.
                    getWorker(index, out resultThread);
                }
            }

            return resultThread;
        }

        public BCWorkerThread getWorker()
        {
           return getWorker(-1);
        }

        public bool getWorker( int index, out BCWorkerThread result )
        {
            result = null;

            lock (this)
            {
                // The same condition is read again here, because another thread may have claimed a
                // worker since the unlocked check.
                if (getThreadCondition(index))
                {
                    return false;
                }

                if (index == -1)
                {
                    for (int i = 0; i < workers.Length; i++)
                    {
                        BCWorkerThread worker = workers[i];

                        if (worker.isFree)
                        {
                            worker.isFree = false;
                            freeCount--;
                            result = worker;
                            return true;
                        }
                    }
                }
                else
                {
                    BCWorkerThread worker = workers[index];
                    if (worker.isFree)
                    {
                        worker.isFree = false;
                        freeCount--;
                        result = worker;
                        return true;
                    }
                }

                return true;
               
            }
        }

        public bool getWorker(out BCWorkerThread result)
        {
            return getWorker(-1, out result);
        }

        /// <summary>
        /// Reads freeCount under the same lock that claims use, so the value is consistent with
        /// them.
        /// </summary>
        public int getFreeCount()
        {
            int res;
            lock (this)
            {
                res = freeCount;
            }
            return res;
        }
    }
}
