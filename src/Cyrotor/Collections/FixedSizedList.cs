/*
 * A List<T> that, when given a nonnegative cap, drops items from the front on Add so the newest
 * items stay. The default constructor sets the cap to -1, which means no limit.
 */
namespace Cyrotor.Collections
{
    using System;
    using System.Collections.Generic;

    public class FixedSizedList<T> : List<T>
    {
        public FixedSizedList()
        {
            this.MaximumSize = -1;
        }

        public FixedSizedList(int maximumSize)
            : base(maximumSize)
        {
            this.MaximumSize = maximumSize;
        }

        public int MaximumSize { get; private set; }

        /// <summary>
        /// Hides List&lt;T&gt;.Add rather than overriding it, so calls made through a List&lt;T&gt;
        /// or interface reference, as well as Insert, skip the cap.
        /// </summary>
        public new void Add(T obj)
        {
            if (this.MaximumSize >= 0)
            {
                if (this.MaximumSize == 0)
                {
                    this.Clear();
                    return;
                }

                while (this.Count + 1 > this.MaximumSize)
                {
                    this.RemoveAt(0);
                }
            }
            base.Add(obj);
        }

        public new void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            foreach (T t in collection)
            {
                this.Add(t);
            }
        }
    }
}
