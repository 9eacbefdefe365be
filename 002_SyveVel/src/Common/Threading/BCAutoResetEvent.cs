/*
 * Wraps an AutoResetEvent and adds each new instance to a static list at construction, so
 * releaseAllUnsafe can set all of them at once and wake their waiters. Set, WaitOne, Reset and
 * Close pass straight through to the wrapped event.
 */
using System.Threading;
using SyveVel.Util;

namespace SyveVel.Common.Threading
{
    public class BCAutoResetEvent
    {
        private static BCPooledLinkedList<BCAutoResetEvent> createdEvents = new BCPooledLinkedList<BCAutoResetEvent>();
        
        private AutoResetEvent worker;

        public BCAutoResetEvent(bool initialState)
        {
            this.worker = new AutoResetEvent(initialState);

            createdEvents.AddLast(this);
        }

        public bool Set()
        {
            return this.worker.Set();
        }

        public bool WaitOne()
        {
            return this.worker.WaitOne();
        }

        public bool Reset()
        {
            return this.worker.Reset();
        }

        public void Close()
        {
            this.worker.Close();
        }

        public static void releaseAllUnsafe()
        {
            // Walks the static list node by node and sets each event; with an empty list the loop
            // does nothing.
            var c = createdEvents.First();
            while (c != null)
            {
                c.Value.worker.Set();
                c = c.Next;
            }
        }
    }
}
