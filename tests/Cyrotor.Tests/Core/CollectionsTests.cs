/*
 * Checks FastList kept sorted through its own binary search, its adds, removals, capacity and
 * index checks, and the size limits of FixedSizedList and FixedSizedQueue.
 */
using System;
using System.Linq;
using Cyrotor.Collections;
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class CollectionsTests
    {
        /// <summary>
        /// Orders the stored value against the searched one, ascending, for BinarySearch.
        /// </summary>
        private static int Compare(int stored, int compared)
        {
            return stored.CompareTo(compared);
        }

        [Fact]
        public void FastListKeepsASortedListThroughBinarySearchAndInsert()
        {
            FastList<int> list = new FastList<int>();
            foreach (int value in new[] { 30, 10, 50, 20, 40, 60 })
            {
                // A missing value gives the complement of its insertion point, so ~index is where
                // it belongs; 35 gives ~3, between 30 and 40.
                int index = list.BinarySearch(value, Compare);
                list.Insert(~index, value);
            }

            Assert.Equal(new[] { 10, 20, 30, 40, 50, 60 }, list.ToArray());
            Assert.Equal(8, list.Capacity);
            Assert.Equal(2, list.BinarySearch(30, Compare));
            Assert.Equal(~3, list.BinarySearch(35, Compare));
        }

        [Fact]
        public void FastListAddsRemovesAndClears()
        {
            FastList<int> list = new FastList<int>(2);
            list.Add(1);
            list.Add(2);
            list.Add(3);
            list.Add(2);

            // Remove takes only the first 2, leaving 1, 3, 2. RemoveAt(2) drops the other 2, and
            // Insert at 2, equal to the count, appends.
            Assert.True(list.Remove(2));
            Assert.False(list.Remove(9));
            list.RemoveAt(2);
            list.Insert(2, 7);

            Assert.Equal(new[] { 1, 3, 7 }, list.ToArray());

            // Capacity is not set below the count of three items.
            list.Capacity = 1;
            Assert.Equal(3, list.Capacity);

            list.Clear();
            Assert.Empty(list);
        }

        [Fact]
        public void FastListRefusesIndicesOutsideTheItems()
        {
            FastList<int> list = new FastList<int>();
            list.Add(1);

            // Insert accepts 0 to Count and RemoveAt 0 to Count - 1, so with one item, 2, -1 and 1
            // are refused.
            Assert.Throws<IndexOutOfRangeException>(() => list.Insert(2, 0));
            Assert.Throws<IndexOutOfRangeException>(() => list.Insert(-1, 0));
            Assert.Throws<IndexOutOfRangeException>(() => list.RemoveAt(1));
            Assert.Throws<IndexOutOfRangeException>(() => list.RemoveAt(-1));
        }

        [Fact]
        public void FixedSizedListDropsTheOldestItems()
        {
            FixedSizedList<int> list = new FixedSizedList<int>(3);
            // Five items added to a list of size 3 leave the last three.
            list.AddRange(new[] { 1, 2, 3, 4, 5 });

            Assert.Equal(new[] { 3, 4, 5 }, list.ToArray());
            Assert.Throws<ArgumentNullException>(() => list.AddRange(null));
        }

        [Fact]
        public void NegativeSizeMeansNoLimitAndZeroKeepsTheQueueEmpty()
        {
            // Built without a size, the list and the queue keep all 100 items; a size of 0 keeps
            // the queue empty.
            FixedSizedList<int> list = new FixedSizedList<int>();
            list.AddRange(Enumerable.Range(0, 100));
            FixedSizedQueue<int> unlimited = new FixedSizedQueue<int>();
            FixedSizedQueue<int> empty = new FixedSizedQueue<int>(0);
            for (int i = 0; i < 100; i++)
            {
                unlimited.Enqueue(i);
                empty.Enqueue(i);
            }

            Assert.Equal(100, list.Count);
            Assert.Equal(100, unlimited.Count);
            Assert.Empty(empty);
        }
    }
}
