/*
 * An array of a pooled list's nodes, giving access by position. update must run after the list
 * changes. The array starts at 100 slots and only grows, to the list's count when that is larger;
 * slots past the current count keep nodes from earlier updates.
 */
using System;
using System.Collections.Generic;

namespace SyveVel.Util.Sort.LinkedList
{
    public class BCPooledLinkedListIndex<T>
    {
        private BCPooledLinkedList<T> list;
        private LinkedListNode<T>[] index = new LinkedListNode<T>[100];

        public BCPooledLinkedListIndex( BCPooledLinkedList<T> list )
        {
            this.list = list;
            update();
        }

        public void update()
        {
            if (list.Count() > index.Length)
            {
                index = new LinkedListNode<T>[list.Count()];
            }

            LinkedListNode<T> node = list.First();
            int i = 0;
            while (node != null)
            {
                index[i] = node;
                i++;
                node = node.Next;
            }
        }

        public LinkedListNode<T> get( int i )
        {
            // Positions past the array length throw IndexOutOfRangeException.
            return index[i];
        }
    }
}
