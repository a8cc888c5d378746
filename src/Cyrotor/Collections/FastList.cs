/*
 * Keeps items in the first Count slots of a public array that doubles in length when full.
 * Appends, positional inserts and removals work by shifting array contents. A binary search
 * returns an insertion point when no item matches, so a sorted list can be kept by passing the
 * complement of a miss to Insert. Clear only resets the count. Data is exposed directly, and slots
 * at or past Count hold stale or default values that are not items.
 */
namespace Cyrotor.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Cyrotor.Test;

    public class FastList<T> : IEnumerable, IEnumerable<T> where T : IEquatable<T>
    {
        private const int DefaultSize = 4;
        protected int count;
        /// <summary>
        /// Only indices below count hold items; the array is replaced whenever capacity changes, so
        /// a reference to it held across adds or inserts can go out of date.
        /// </summary>
        public T[] Data = new T[FastList<T>.DefaultSize];
        protected int capacity = FastList<T>.DefaultSize;

        public FastList(int capacity = -1)
        {
            if (capacity <= 0)
            {
                capacity = FastList<T>.DefaultSize;
            }
            // Any value of zero or less becomes 4; because the field initializers already made a
            // 4-slot array, asking for 4 allocates nothing new.
            this.Capacity = capacity;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int Capacity
        {
            get
            {
                return this.capacity;
            }
            set
            {
                int previousCapacity = this.capacity;
                // Capacity never drops below Count, so shrinking can't lose items; a new array is
                // allocated only when the value actually changes, and Count items are copied.
                this.capacity = Math.Max(value, this.Count);
                if (this.capacity != previousCapacity)
                {
                    T[] destinationArray = new T[this.capacity];
                    Array.Copy(this.Data, destinationArray, this.Count);
                    this.Data = destinationArray;
                }
            }
        }

        public int Count
        {
            get
            {
                return this.count;
            }
        }

        public void Add(T element)
        {
            if (this.Count == this.Capacity)
            {
                // Doubling gives 4, 8, 16 and so on slots, so over a run of adds each item is
                // copied only a constant number of times on average.
                this.Capacity *= 2;
            }
            this.Data[this.count] = element;
            this.count++;
        }

        /// <summary>
        /// Items must already be in the order the comparer defines, where a negative result means
        /// the stored item comes before compared. On a miss it returns ~low, the complement of the
        /// insertion point: searching for 25 in 10, 20, 30 ends with low = 2 and returns -3, and
        /// ~(-3) gives 2 for Insert. With duplicates, any matching index may come back.
        /// </summary>
        public int BinarySearch<U>(U compared, Func<T, U, int> comparer)
        {
            int low = 0;
            int high = this.count - 1;
            while (low <= high)
            {
                int index = (low + high) >> 1;
                int comparison = comparer(this.Data[index], compared);
                if (comparison == 0)
                {
                    return index;
                }
                if (comparison < 0)
                {
                    low = index + 1;
                }
                else
                {
                    high = index - 1;
                }
            }
            return ~low;
        }

        public void Clear()
        {
            // Slots are not cleared, so earlier items stay referenced from Data until they are
            // overwritten.
            this.count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // count is read on each step, so changes made during iteration are not detected and
            // can cause items to be skipped or repeated.
            int index = 0;
            while (index < this.count)
            {
                yield return this.Data[index];
                index++;
            }
        }

        public void Insert(int index, T element)
        {
            // An index equal to count is allowed and appends.
            if ((index > this.count) || (index < 0))
            {
                throw new IndexOutOfRangeException();
            }
            if (this.Count == this.Capacity)
            {
                this.Capacity *= 2;
            }
            if (index < this.count)
            {
                // Shifts the tail one slot right: inserting at 1 in [a, b, c] moves b and c to
                // slots 2 and 3.
                Array.Copy(this.Data, index, this.Data, index + 1, this.Count - index);
            }
            this.Data[index] = element;
            this.count++;
        }

        public bool Remove(T element)
        {
            for (int i = 0; i < this.count; i++)
            {
                // Uses T's IEquatable Equals, removes only the first match, and returns false when
                // nothing matches.
                if (this.Data[i].Equals(element))
                {
                    if (i == (this.count - 1))
                    {
                        this.Data[i] = default(T);
                    }
                    else
                    {
                        // Shifts the items after i one slot left, over the removed item.
                        Array.Copy(this.Data, i + 1, this.Data, i, (this.Count - i) - 1);
                    }
                    this.count--;
                    return true;
                }
            }
            return false;
        }

        public void RemoveAt(int index)
        {
            if ((index >= this.count) || (index < 0))
            {
                throw new IndexOutOfRangeException();
            }
            if (index == (this.count - 1))
            {
                this.Data[index] = default(T);
            }
            else
            {
                Array.Copy(this.Data, index + 1, this.Data, index, (this.Count - index) - 1);
            }
            this.count--;
        }
    }
}
