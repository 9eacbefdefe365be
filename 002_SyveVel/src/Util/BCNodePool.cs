using System.Collections.Generic;
using System.Linq;
namespace SyveVel.Util
{
    /// <summary>
    /// This class represents a simple pool of nodes. It allows recycling of nodes using a list. It also
    /// can recycle the internal values of the nodes.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BCNodePool<T>
    {
        /// <summary>
        /// Defines the number of nodes that are being in use.
        /// </summary>
        private int inUse;
        /// <summary>
        /// Defines the number of nodes being pooled.
        /// </summary>
        private int total;
        /// <summary>
        /// Defines the list where the nodes are being pooled.
        /// </summary>
        private LinkedList<T> instances = new LinkedList<T>();
        /// <summary>
        /// Defines a member to to know if the value of the pooled nodes should be cleared.
        /// </summary>
        private bool clearValues;
        /// <summary>
        /// Defines the number of created nodes since the pool initial creation. This value is used for info and debug purposes.
        /// </summary>
        private int allocationCount;

        /// <summary>
        /// Tells the pool to clear the values of the nodes when they are pushed back.
        /// </summary>
        public void dontRecycleValues()
        {
            // Once set, this flag is never reset, so every later push clears the node's value to
            // default(T).
            clearValues = true;
        }

        /// <summary>
        /// Returns a new node filled from the internal pool.
        /// </summary>
        /// <param name="data">The data to put on the node.</param>
        /// <returns>The filled node</returns>
        public LinkedListNode<T> pop(T data)
        {
            //first see if we have a node to recycle
            if (instances.Count > 0)
            {
                // The recycled node comes off the tail, while push adds returned nodes at the
                // head, so the oldest returned node is reused first.
                LinkedListNode<T> node = instances.Last;
                // The node is unlinked from the pool before it is handed out, because a
                // LinkedListNode can belong to only one list at a time.
                instances.Remove(node);
                inUse++;
                node.Value = data;
                return node;
            }
            else
            {
                //create a new node and return it
                inUse++;
                // Total grows only here; push recomputes it from the pool size plus the nodes in
                // use.
                total++;
                allocationCount++;
                // AddLast followed by Remove yields a detached node whose List is null, ready for
                // the caller to link into its own list.
                LinkedListNode<T> node = instances.AddLast(data);
                instances.Remove(node);
                return node;
            }
        }

        /// <summary>
        /// Pops back a node from where it was obtained.
        /// </summary>
        /// <param name="node">The node to pop back</param>
        public void push(LinkedListNode<T> node)
        {
            //maintain correct count
            if (clearValues)
            {
                // The value is dropped only when dontRecycleValues was called; otherwise the
                // pooled node keeps its last value until it is popped again.
                node.Value = default(T);
            }
            
            // The node must already be detached from its list, or AddFirst throws
            // InvalidOperationException.
            instances.AddFirst(node);
            inUse--;
            // Recomputed rather than adjusted, so a push of a node this pool never handed out
            // still leaves total equal to pooled plus in use.
            total = instances.Count + inUse;
        }

        /// <summary>
        /// Returns the number of times that a node was requested but there were no one
        /// to fulfill the request.
        /// </summary>
        /// <returns>The times that there was no node to recycle.</returns>
        public int getAllocationCount() {
            // Counts only fresh creations, not recycled pops; a pool with a warm-up count of 5
            // followed by 5 pops reports 5.
            return allocationCount;
        }
    }
}
