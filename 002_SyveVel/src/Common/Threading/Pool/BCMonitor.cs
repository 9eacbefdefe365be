/*
 * Lets one pool thread at a time hold a section, identifying threads by their Name parsed as an
 * integer. enter takes the free owner slot under lock(this), or passes if the caller already owns
 * it; otherwise it marks itself waiting in the pool and blocks on workersLock before retrying.
 * exit by the owner clears the slot and signals workersLock.
 */
using System;
using System.Threading;

namespace SyveVel.Common.Threading.Pool
{
    public class BCMonitor
    {
        private BCAutoResetEvent workersLock = new BCAutoResetEvent(false);
        /// <summary>
        /// -1 means unowned; otherwise this holds the owning thread's ID.
        /// </summary>
        private int owner = -1;
        public void enter() {
            // Thread names must parse as integers, since int.Parse throws otherwise.
            int ID = int.Parse(Thread.CurrentThread.Name);

            bool inWhile = true;
            bool wait;
            while (inWhile)
            {
                wait = false;
                bool isLocked = true;
                while (isLocked)
                {
                    try
                    {
                        lock (this)
                        {
                            if (owner == -1)
                            {
                                owner = ID;
                                wait = false;
                                inWhile = false;
                            }
                            else if (ID == owner)
                            {
                                // Re-entry by the owner passes without waiting; no count is kept,
                                // so one exit frees it.
                                wait = false;
                                inWhile = false;
                            }
                            else
                            {
                                wait = true;
                                inWhile = true;
                            }
                        }
                        isLocked = false;
                    }
                    catch (Exception) { isLocked = true; }
                }
                if (wait)
                {
                    BCThreadPool.instance.waiting[ID] = true;
                    workersLock.WaitOne();
                    BCThreadPool.instance.waiting[ID] = false;
                }
            }
        }

        public void exit()
        {
            int ID = int.Parse(Thread.CurrentThread.Name);
            // Calls from threads that do not own the monitor change nothing.
            if (ID == owner)
            {
                owner = -1;
                workersLock.Set();
            }
        }
    }
}
