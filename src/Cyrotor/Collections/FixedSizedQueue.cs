/*
 * A Queue<T> that, after each Enqueue, dequeues the oldest items until Count is within
 * MaximumSize. A negative size, the default, means no limit, and a size of 0 keeps the queue
 * empty.
 */
namespace Cyrotor.Collections
{
    using System.Collections.Generic;

    public class FixedSizedQueue<T> : Queue<T>
    {
        public FixedSizedQueue(int maximumSize = -1)
        {
            this.MaximumSize = maximumSize;
        }

        public int MaximumSize { get; private set; }

        public new void Enqueue(T obj)
        {
            base.Enqueue(obj);
            if (this.MaximumSize >= 0)
            {
                while (this.Count > this.MaximumSize)
                {
                    base.Dequeue();
                }
            }
        }
    }
}
