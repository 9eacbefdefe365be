/*
 * Keeps string-keyed values in a linked list sorted by string.CompareTo. A BCPooledLinkedListIndex
 * over the list gives access by position, which the lookups use for a binary search. Every insert
 * or removal calls index.update afterwards so positions stay in step with the list. add, the
 * lookups and remove lock on the instance.
 */
using System;
using System.Collections.Generic;

namespace SyveVel.Util.Sort.LinkedList
{
    public class BCPooledDictionary<T>
    {
        private BCPooledLinkedListIndex<BCPair<string, T>> index;
        private BCPooledLinkedList<BCPair<string, T>> list = new BCPooledLinkedList<BCPair<string, T>>();

        public BCPooledDictionary()
        {
            this.index = new BCPooledLinkedListIndex<BCPair<string, T>>(this.list);
        }

        /// <summary>
        /// Clears the given list and fills it with the keys in sorted order.
        /// </summary>
        public void getKeys(BCPooledLinkedList<string> keys)
        {
            keys.clear();
            for (LinkedListNode<BCPair<string, T>> node = this.list.First(); node != null; node = node.Next)
            {
                keys.AddLast(node.Value.a);
            }
        }

        public void add(string key, T value)
        {
            // Null keys are rejected before the lock is taken.
            if (key == null)
            {
                throw new NullReferenceException("Key canot be null");
            }
            lock (this)
            {
                // Inserts before the first larger key: adding "b" to ["a", "c"] passes "a" and
                // goes before "c". An equal key throws, and a key larger than all others goes
                // last.
                for (LinkedListNode<BCPair<string, T>> node = this.list.First(); node != null; node = node.Next)
                {
                    int num = key.CompareTo(node.Value.a);
                    if (num == 0)
                    {
                        throw new Exception("An entry with key " + key + " already exists");
                    }
                    if (num < 0)
                    {
                        this.list.AddBefore(node, new BCPair<string, T>(key, value));
                        this.index.update();
                        return;
                    }
                }
                this.list.AddLast(new BCPair<string, T>(key, value));
                this.index.update();
            }
        }

        public bool containsKey(string key)
        {
            lock (this)
            {
                // The search can end on a near match, so an exact Equals check follows.
                LinkedListNode<BCPair<string, T>> node = this.get(key, 0, this.list.Count() - 1);
                if ((node != null) && node.Value.a.Equals(key))
                {
                    return true;
                }
            }
            return false;
        }

        public bool potentialyExists(string key)
        {
            lock (this)
            {
                // Like containsKey but without the exact check: true whenever the search ends on
                // some node.
                LinkedListNode<BCPair<string, T>> node = this.get(key, 0, this.list.Count() - 1);
                if (node != null)
                {
                    return true;
                }
            }
            return false;
        }

        public void remove(string key)
        {
            lock (this)
            {
                LinkedListNode<BCPair<string, T>> node = this.get(key, 0, this.list.Count() - 1);
                if ((node != null) && node.Value.a.Equals(key))
                {
                    this.list.Remove(node);
                    this.index.update();
                }
            }
        }

        public T get(string key)
        {
            lock (this)
            {
                // Takes the value of whichever node the search ends on; the exact-match test lives
                // in containsKey and remove.
                return this.get(key, 0, this.list.Count() - 1).Value.b;
            }
        }

        /// <summary>
        /// Binary search over positions start..end through the index. An empty list gives null, and
        /// a range of one position or none returns the node at start.
        /// </summary>
        private LinkedListNode<BCPair<string, T>> get(string key, int start, int end)
        {
            if (this.list.Count() == 0)
            {
                return null;
            }
            if (start >= end)
            {
                return this.index.get(start);
            }
            int index = (end + start) / 2;
            // A hit is any key that contains the middle key. Searching "bananas" in ["apple",
            // "banana", "cherry"] stops at "banana" on the first probe, which is why callers
            // recheck equality. Searching "cherry" instead compares greater, recurses into 2..2
            // and returns "cherry".
            if (key.Contains(this.index.get(index).Value.a))
            {
                return this.index.get(index);
            }
            if (key.CompareTo(this.index.get(index).Value.a) < 0)
            {
                return this.get(key, start, index - 1);
            }
            return this.get(key, index + 1, end);
        }
    }
}
