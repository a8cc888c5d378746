/*
 * A FIFO queue whose Enqueue, Dequeue and Count each take the same private lock, so each single
 * call is atomic across threads. Checking Count and then calling Dequeue takes two separate locks,
 * so another thread can empty the queue in between.
 */
using System.Collections.Generic;

namespace Cyrotor.Threading
{
	/// <summary>
	/// Concurrent queue.
	/// </summary>
	public class ConcurrentQueue<T>
	{
		/// <summary>
		/// Inner collection
		/// </summary>
		private readonly Queue<T> items = new Queue<T>();

        /// <summary>
        /// Lock object
        /// </summary>
		private object padlock = new object();

		public ConcurrentQueue ()
		{
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				lock (this.padlock)
				{
					return this.items.Count;
				}
			}
		}

		/// <summary>
		/// Removes the oldest element from queue and return it.
		/// </summary>
		public T Dequeue()
		{
			Diagnostics.Assert(this.items != null);
			Diagnostics.Assert(this.padlock != null);

			T popped = default(T);
			lock (this.padlock)
			{
				// On an empty queue, Queue<T>.Dequeue throws InvalidOperationException, and the
				// lock is released as the exception leaves.
				popped = this.items.Dequeue();
			}

			return popped;
		}

		/// <summary>
		/// Adds a new item to queue.
		/// </summary>
		public void Enqueue(T item)
		{
			Diagnostics.Assert(this.items != null);
			Diagnostics.Assert(this.padlock != null);

			lock (this.padlock)
			{
				this.items.Enqueue(item);
            }
		}
	}
}
