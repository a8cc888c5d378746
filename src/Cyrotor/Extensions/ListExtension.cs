using System;
using System.Collections.Generic;

namespace Cyrotor.Extensions
{
	/// <summary>
	/// Extension methods for sorted and unique lists. The binary searches return the index of an
	/// element that compares equal, or else the complement of the index where it would be inserted.
	/// </summary>
	public static class ListExtension
	{
		public static void AddOnce<T>(this List<T> list, T item)
		{
			if (!list.Contains(item))
			{
				list.Add(item);
			}
		}

		/// <summary>
		/// The comparer tells how an element of the list compares to the element searched.
		/// </summary>
		public static int BinarySearch<T>(this List<T> list, Func<T, int> comparer)
		{
			int lower = 0;
			int upper = list.Count - 1;
			while (lower <= upper)
			{
				int middle = lower + ((upper - lower) / 2);
				int comparison = comparer(list[middle]);
				if (comparison == 0)
				{
					return middle;
				}

				if (comparison < 0)
				{
					lower = middle + 1;
				}
				else
				{
					upper = middle - 1;
				}
			}

			return ~lower;
		}

		/// <summary>
		/// The comparer takes an element of the list first and the element searched second.
		/// </summary>
		public static int BinarySearch<T>(this List<T> list, T item, Func<T, T, int> comparer)
		{
			return list.BinarySearch(element => comparer(element, item));
		}
	}
}
