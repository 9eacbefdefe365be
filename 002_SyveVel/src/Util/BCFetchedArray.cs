using System;
using System.Linq;
namespace SyveVel.Util
{
    /// <summary>
    /// Represents an array that has been obtained from an existing one.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BCFetchedArray<T>
    {
        /// <summary>
        /// The array where this one has been created from.
        /// </summary>
        private T[] parentArray;
        /// <summary>
        /// The starting point in the parent array.
        /// </summary>
        private int start;
        /// <summary>
        /// The number of elements in this array.
        /// </summary>
        private int length;

        /// <summary>
        /// Gets the start position of this array.
        /// </summary>
        public int Start
        {
            get { return start; }
        }

        /// <summary>
        /// Gets the length of this array.
        /// </summary>
        public int Length
        {
            get { return length; }
        }

        /// <summary>
        /// Creates a new fetched array.
        /// </summary>
        /// <param name="parentArray">The parent array to obtain the fetched array</param>
        /// <param name="start">The starting point of the fetched array.</param>
        /// <param name="count">The length of the fetched array.</param>
        public BCFetchedArray(T[] parentArray, int start, int count)
        {
            // The parent array is shared, not copied, so writes through this view change the
            // parent array.
            this.parentArray = parentArray;
            // No bounds are checked here; start and count are trusted to fit inside the parent
            // array.
            this.start = start;
            this.length = count;
        }

        /// <summary>
        /// Gets or sets an element in the fetched array. This method simulates real fetched results. If you 
        /// try to access a fetched value out of bounds it throws a exception even if there are more values available
        /// in the parent array.
        /// </summary>
        /// <param name="pos">The position to obtain.</param>
        /// <returns>The desired value.</returns>
        public T this[int pos]
        {
            get
            {
                // Only the upper bound is checked; a negative pos reads before start, and fails
                // only if start + pos is below 0.
                if (pos >= Length)
                {
                    throw new IndexOutOfRangeException();
                }
                // With start 10 and length 4, index 3 maps to parent index 13, and index 4 throws
                // even if the parent has more items.
                return parentArray[start + pos];
            }
            set
            {
                if (pos >= Length)
                {
                    throw new IndexOutOfRangeException();
                }
                // Writing through the view changes the parent array directly.
                parentArray[start + pos] = value;
            }
        }
    }
}
