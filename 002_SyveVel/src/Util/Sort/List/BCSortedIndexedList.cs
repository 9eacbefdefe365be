/*
 * Spreads weighted items over 2^n sorted linked lists by comparing each weight with an ascending
 * array of bucket bounds. It then iterates over all items bucket by bucket in index order. add
 * picks the bucket by a binary search over the bounds. restart, advance and get form a cursor, and
 * advance must be called once before get returns an item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveVel.Util.Sort.List
{
    public class BCSortedIndexedList<T> 
    {
        private int size = 0;
        private int listCount;
        private float[] listIndex;
        private BCSortedLinkedList<T>[] listData;

        private int listNumber = -1;
        private LinkedListNode<T> currentListNode;

        public BCSortedIndexedList(int log2IndexSize, float maxValue)
        {
            // For log2IndexSize 3 and maxValue 70, this gives 8 buckets with bounds -inf, 10, 20,
            // 30, 40, 50, 60 and +inf.
            this.listCount = (int)Math.Pow(2, log2IndexSize);
            float deltaListIndex = maxValue / (listCount - 1);

            this.listIndex = new float[listCount];
            this.listData = new BCSortedLinkedList<T>[listCount];

            listIndex[0] = float.NegativeInfinity;
            listData[0] = new BCSortedLinkedList<T>();
            listIndex[listData.Length - 1] = float.PositiveInfinity;
            listData[listData.Length - 1] = new BCSortedLinkedList<T>();
            for (int i = 1; i < listData.Length - 1; i++)
            {
                listIndex[i] = i * deltaListIndex;
                listData[i] = new BCSortedLinkedList<T>();
            }
        }

        /// <summary>
        /// Empties every bucket and rewinds the cursor; the bucket bounds are kept.
        /// </summary>
        public void reset()
        {
            size = 0;
            for (int i = 0; i < listData.Length; i++)
            {
                listData[i].clear();
            }
            restart();
        }

        public void add(T data, float weight)
        {
            // Searches the full index range. A weight equal to a bound goes to the bucket below
            // it, so 20 lands in bucket 1 with the constructor's example bounds.
            BCSortedLinkedList<T> correctList = findList(0, this.listCount, weight);
            correctList.add(weight, data);
            size++;
        }

        public int getSize()
        {
            return size;
        }

        public void restart()
        {
            listNumber = -1;
            currentListNode = null;
        }

        public T get()
        {
            if (currentListNode != null)
            {
                return currentListNode.Value;
            }
            return default(T);
        }

        /// <summary>
        /// Steps within the current bucket first. At a bucket's end, it moves to the next non-empty
        /// bucket, and it returns false once every bucket is used up. After restart, listNumber is
        /// -1, so the first call begins at bucket 0.
        /// </summary>
        public bool advance()
        {
            if (currentListNode != null && currentListNode.Next != null)
            {
                currentListNode = currentListNode.Next;
                return true;
            }
            else
            {
                listNumber++;
                while (listNumber < listData.Length)
                {
                    currentListNode = listData[listNumber].First();
                    if (currentListNode != null)
                    {
                        return true;
                    }
                    listNumber++;
                }
            }
            return false;
        }

        /// <summary>
        /// Recursive binary search over half-open index ranges; the weight moves right only when it
        /// is strictly greater than the midpoint bound. With the constructor's example bounds, 25
        /// narrows (0,8) to (0,4), then (2,4), then (2,3), and lands in bucket 2.
        /// </summary>
        private BCSortedLinkedList<T> findList(int start, int finish, float weight)
        {
            if (finish - start <= 1)
            {
                return listData[start];
            }
            else
            {
                int center = (start + finish) / 2;
                if (weight > listIndex[center])
                {
                    return findList(center, finish, weight);
                }
                else
                {
                    return findList(start, center, weight);
                }
            }
        }
    }
}
