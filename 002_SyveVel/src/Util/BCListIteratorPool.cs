using System.Collections.Generic;
using System.Linq;
namespace SyveVel.Util
{
    /// <summary>
	/// This class represents a pool of BCPooledListIterator objects. It uses a list to recycle the iterators and greatly reduce
    /// the cost of object creation.
	/// </summary>
    /// <typeparam name="T"></typeparam>
	public class BCListIteratorPool<T>
	{
        /// <summary>
        /// The node pool used to recycle the iterators.
        /// </summary>
		private BCNodePool<BCPooledListIterator<T>> nodePool = new BCNodePool<BCPooledListIterator<T>>();

        /// <summary>
        /// The list where the iterators are being pooled.
        /// </summary>
		private LinkedList<BCPooledListIterator<T>> instances = new LinkedList<BCPooledListIterator<T>>();
        /// <summary>
        /// Defined the number of iterators popped from the pool.
        /// </summary>
        private int inUse;

        /// <summary>
        /// Defined how many iterators are in the pool.
        /// </summary>
        private int total;
        /// <summary>
        /// Defines the number of created iterators since the pool initial creation. This value is used for info and debug purposes.
        /// </summary>
        private long allocationCount;

		/// <summary>
		/// Returns a filled and ready to use iterator prom the iterator pool.
		/// </summary>
		/// <param name="list">The list of the iterator.</param>
		/// <returns>The recycled or newly created iterator.</returns>
		public BCPooledListIterator<T> popIterator(BCPooledLinkedList<T> list)
		{

            //first see if we have a node to recycle
		    lock (this)
		    {
		        // The same lock guards pushIterator, so pushes running alongside pops are
		        // serialized against them.
		        if (instances.Count > 0)
		        {
		            // The iterator is rebound to the new list before it leaves the pool, so a
		            // recycled iterator starts at the new list's first node.
		            LinkedListNode<BCPooledListIterator<T>> node = instances.Last;
		            node.Value.setList(list);
		            instances.Remove(node);
		            inUse++;
		            // The wrapping node goes back to the node pool after the removal, so the next
		            // pushIterator can reuse it for any iterator.
		            nodePool.push(node);
		            return node.Value;
		        }
		        else
		        {
		            //create a new node
		            inUse++;
		            total++;
                    allocationCount++;
		            // Fresh iterators are not tracked by the pool until they are pushed back.
		            BCPooledListIterator<T> iterator = new BCPooledListIterator<T>();
		            iterator.setList(list);
		            return iterator;
		        }
		    }
		}

        /// <summary>
        /// Returns an iterator back to the pool for recycling.
        /// </summary>
		/// <param name="toRecycle">The iterator to return.</param>
		public void pushIterator(BCPooledListIterator<T> toRecycle)
		{
			// Each returned iterator is wrapped in a node taken from nodePool, so pooling
			// iterators does not allocate list nodes after warm-up.
			lock (this)
			{
				LinkedListNode<BCPooledListIterator<T>> node = nodePool.pop(toRecycle);
				// Adds at the head while popIterator takes from the tail, so iterators are reused in
				// the order they were returned.
				instances.AddFirst(node);
				inUse--;
				total = instances.Count + inUse;
			}
		}
	}
}
