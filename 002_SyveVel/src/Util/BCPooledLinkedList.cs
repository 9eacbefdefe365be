using System;
using System.Collections.Generic;
using System.Linq;
namespace SyveVel.Util
{
    /// <summary>
    /// Represents a dynamic list than can recycle the nodes it stored and iterators. It stterns the actual
    /// adding and removing operations that should be done on a list. In this case, instead of disposing the nodes,
    /// they're stored on a pool untill the are requested again. This reduces the garbage collecting and improves
    /// CPU usage.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BCPooledLinkedList<T>
    {
        /// <summary>
        /// Handles the pool where the nodes are recycled.
        /// </summary>
        private BCNodePool<T> nodePool = new BCNodePool<T>();

        /// <summary>
        /// Defines the real list where we will perform the adding and removing operations.
        /// </summary>
        private LinkedList<T> worker = new LinkedList<T>();
        /// <summary>
        /// Represents the pool where the iterators are being recycled.
        /// </summary>
	    private BCListIteratorPool<T> iteratorPool = new BCListIteratorPool<T>();

        /// <summary>
        /// Creates a new list with the specified initial ammount of nodes.
        /// </summary>
        /// <param name="initialCount">The amount of initial nodes to create.</param>
        public BCPooledLinkedList(int initialCount)
        {
            // Prefills the node pool: creating the nodes and then clearing the list leaves
            // initialCount detached nodes ready for reuse.
            for (int i = 0; i < initialCount; i++)
            {
                AddLast(default(T));
            }
            // After this call the list is empty, but its node pool holds initialCount nodes and
            // reports that many allocations.
            clear();
        }

        /// <summary>
        /// Creates a new pooled list with no nodes.
        /// </summary>
        public BCPooledLinkedList() : this(0)
        {
            
        }

        /// <summary>
        /// Inhibits the dynamic data recycling of the node pool.
        /// </summary>
        public void dontRecycleValues()
        {
            // This affects only the list nodes; clear() resets values on its own regardless of
            // this setting.
            nodePool.dontRecycleValues();
        }

        /// <summary>
        /// Adds a node to the list from a pool. If the pool does not have any node, it will create one.
        /// </summary>
        /// <param name="data">The data to fill the new node.</param>
        /// <returns>The new node added to the list.</returns>
        public LinkedListNode<T> AddLast(T data)
        {
            // Locks on the list instance, so outside code that locks the same list object can
            // block these operations.
            lock (this)
            {
                // The popped node is detached, which is what worker.AddLast(node) requires.
                LinkedListNode<T> newNode = nodePool.pop(data);
                worker.AddLast(newNode);
                return newNode;
            }
        }

        /// <summary>
        /// Adds a node to the begining of the list from a pool. If the pool does not have any node, it will create one.
        /// </summary>
        /// <param name="data">The data to fill the new node.</param>
        /// <returns>The new node added to the list.</returns>
        public LinkedListNode<T> AddFirst(T data)
        {
            lock (this)
            {
                LinkedListNode<T> newNode = nodePool.pop(data);
                worker.AddFirst(newNode);
                return newNode;
            }
        }

        /// <summary>
        /// Adds a new node to the list taking a node from the node pool. The node added will
        /// be put before the specified location.
        /// </summary>
        /// <param name="beforeThis">The node in the list where we will add the new one.</param>
        /// <param name="data">The data to put into the added node.</param>
        /// <returns>The node added</returns>
        public LinkedListNode<T> AddBefore(LinkedListNode<T> beforeThis, T data)
        {
            lock (this)
            {
                LinkedListNode<T> newNode = nodePool.pop(data);
                // beforeThis must belong to this list's worker, or LinkedList.AddBefore throws.
                worker.AddBefore(beforeThis, newNode);
                return newNode;
            }
        }

        /// <summary>
        /// Adds a new node to the list taking a node from the node pool. The node added will
        /// be put after the specified location.
        /// </summary>
        /// <param name="afterThis">The node in the list where we will add the new one.</param>
        /// <param name="data">The data to put into the added node.</param>
        /// <returns>The node added</returns>
        public LinkedListNode<T> AddAfter(LinkedListNode<T> afterThis, T data)
        {
            lock (this)
            {
                LinkedListNode<T> newNode = nodePool.pop(data);
                // afterThis must belong to this list's worker, or LinkedList.AddAfter throws.
                worker.AddAfter(afterThis, newNode);
                return newNode;
            }
        }

        /// <summary>
        /// Returns the first node in the list.
        /// </summary>
        /// <returns>The first node</returns>
        public LinkedListNode<T> First()
        {
            lock (this)
            {
                // Returns null on an empty list; callers walk Next until null.
                return worker.First;
            }
        }

        /// <summary>
        /// Returns the last node in the list.
        /// </summary>
        /// <returns>The last node</returns>
        public LinkedListNode<T> Last()
        {
            lock (this)
            {
                return worker.Last;
            }
        }

        /// <summary>
        /// Removes a specific node from the list and puts it back in the node pool.
        /// </summary>
        /// <param name="toRemove">The node to remove from the list.</param>
        public void Remove(LinkedListNode<T> toRemove)
        {
            lock (this)
            {
                // Unlinking must come before push, because the pool re-links the node into its own
                // list.
                worker.Remove(toRemove);
                nodePool.push(toRemove);
            }
        }

        /// <summary>
        /// Returns the node count of the list.
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            lock (this)
            {
                return worker.Count;
            }
        }

        /// <summary>
        /// Returns how many nodes were created due to the lack of pooled nodes.
        /// </summary>
        /// <returns></returns>
        public int getAllocationCount()
        {
            // Reports how many nodes this list's pool has created, including those created by the
            // constructor's prefill.
            return nodePool.getAllocationCount();
        }

        /// <summary>
        /// Compares the values inside two lists without caring about its order.
        /// </summary>
        /// <param name="compare">The list to compare this list to.</param>
        /// <returns>True if this contains exactly the same values as the specified node list. False otherwise.</returns>
        public bool equalsIgnoreOrder(BCPooledLinkedList<T> compare)
        {
            // Both directions are checked, but multiplicity is not: [a,a,b] and [a,b,b] compare as
            // equal.
            if (equalsIgnoreOrderForward(compare) && compare.equalsIgnoreOrderForward(this))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the values inside two lists only checking if the content of this list is stored in the compare list.
        /// </summary>
        /// <param name="compare">The list to compare this list to.</param>
        /// <returns>True if every value of this list is found in the specified list. False otherwise.</returns>
        private bool equalsIgnoreOrderForward(BCPooledLinkedList<T> compare)
        {
            // This walk runs in O(n*m) time and takes no lock across the whole traversal, only
            // inside First().
            LinkedListNode<T> item = this.First();
            while (item != null)
            {
                bool found = false;
                LinkedListNode<T> compareValue = compare.First();
                while (compareValue != null)
                {
                    // A null element value throws NullReferenceException here.
                    if (item.Value.Equals(compareValue.Value))
                    {
                        found = true;
                        break;
                    }
                    compareValue = compareValue.Next;
                }
                if (found == false)
                {
                    return false;
                }
                item = item.Next;
            }
            return true;
        }

        /// <summary>
        /// Clears the list removing all the nodes and putting them in the pool.
        /// </summary>
        public void clear()
        {
            lock (this)
            {
                while (worker.Count > 0)
                {
                    LinkedListNode<T> node = worker.Last;
                    // Values are cleared even when recycling of values was allowed, so cleared
                    // nodes never keep references alive.
                    node.Value = default(T);
                    // RemoveLast detaches the node before it is handed to the pool.
                    worker.RemoveLast();
                    nodePool.push(node);
                }

            }
        }

        /// <summary>
        /// Checks if a specific node is being part of this list.
        /// </summary>
        /// <param name="node">The node to query</param>
        /// <returns>True if the node is a part of this list. False otherwise.</returns>
        public bool contains(LinkedListNode<T> node)
        {
            // Works for detached or pooled nodes as well, since their List is null or the pool's
            // internal list.
            return node.List == worker;
        }

        /// <summary>
        /// Returns an empty iterator popped from the internal iterator pool.
        /// </summary>
        /// <returns>The iterator</returns>
        public BCPooledListIterator<T> popIterator()
        {
            // Each list has its own iterator pool, so an iterator should be pushed back to the
            // list it came from.
            return iteratorPool.popIterator(this);
        }

        /// <summary>
        /// Return a iterator to the iterator recycling pool.
        /// </summary>
        /// <param name="toRecycle">The iterator to push.</param>
        public void pushIterator(BCPooledListIterator<T> toRecycle)
        {
            iteratorPool.pushIterator(toRecycle);
        }
	}
}
