using System.Collections.Generic;
using System.Linq;
namespace SyveVel.Util
{
    /// <summary>
    /// Represents an iterator for the list pooled lists. This iterator is also pooled. Due the pool approach
    /// the methods of this class may behave in an unpredictable way. Be careful when using it.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BCPooledListIterator<T>
    {
        /// <summary>
        /// Defines the list that this iterator is moving through.
        /// </summary>
        private BCPooledLinkedList<T> list;
        /// <summary>
        /// Defines the current iterator position.
        /// </summary>
        private LinkedListNode<T> head;

        /// <summary>
        /// Sets this iterator's list. Remember that once used, the iterators returns back to the pool.
        /// </summary>
        /// <param name="list">The new list to iterate on.</param>
        public void setList(BCPooledLinkedList<T> list)
        {
            // Rebinding always rewinds, so a reused iterator never continues from an old position.
            this.list = list;
            rewind();
        }

        /// <summary>
        /// Rewinds the iterator to it's starting position;
        /// </summary>
        public void rewind()
        {
            // Takes the first node at the moment of the call; nodes added or removed later are
            // seen only by following Next links.
            head = list.First();
        }

        /// <summary>
        /// Returns true if the iterator has reached its end.
        /// </summary>
        /// <returns>True or false</returns>
        public bool hasEnded()
        {
            if (head == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes the iterator advance to the next node.
        /// </summary>
        public void next()
        {
            if (head != null)
            {
                // Following Next from a node already removed and pooled gives null, which ends the
                // iteration early.
                head = head.Next;
            }
        }

        /// <summary>
        /// Gets the value stored in the current node or default(T) if the iterator has ended.
        /// </summary>
        /// <returns></returns>
        public T getValue()
        {
            if (head != null)
            {
                return head.Value;
            }
            // An ended iterator returns default(T), so for reference types an end state and a
            // stored null look the same.
            return default(T);
        }
    }
}
