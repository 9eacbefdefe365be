/*
 * Keeps elements ordered by ascending float weight, using two parallel pooled lists, one for
 * elements and one for weights, which add keeps in step. First returns the head of the element
 * list; weights are not exposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveVel.Util.Sort.List
{
    public class BCSortedLinkedList<T>
    {
        private BCPooledLinkedList<T> elements = new BCPooledLinkedList<T>();
        private BCPooledLinkedList<float> weights = new BCPooledLinkedList<float>();

        public void add(float weight, T element)
        {
            if (elements.Count() == 0)
            {
                weights.AddFirst(weight);
                elements.AddFirst(element);
                return;
            }
            LinkedListNode<T> iterElem = elements.First();
            LinkedListNode<float> iterWeight = weights.First();
            while (iterElem != null)
            {
                // Strict less-than puts an equal weight after the existing ones, so ties keep
                // insertion order. Example: weights 1, 3, then adding 3 gives 1, 3, 3(new).
                if (weight < iterWeight.Value)
                {
                    elements.AddBefore(iterElem, element);
                    weights.AddBefore(iterWeight, weight);
                    return;
                }
                iterElem = iterElem.Next;
                iterWeight = iterWeight.Next;
            }
            // A weight not smaller than any stored one is appended at the end.
            weights.AddLast(weight);
            elements.AddLast(element);
        }

        public void clear()
        {
            // Both lists are cleared together to keep them parallel.
            elements.clear();
            weights.clear();
        }

        public LinkedListNode<T> First()
        {
            return elements.First();
        }

    }
}
