using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Util
{
    /// <summary>
    /// A first-in first-out collection for BlockingCollection that refuses an item already
    /// queued.
    /// </summary>
    public class NoDuplicatesConcurrentQueue<T> : IProducerConsumerCollection<T>
    {
        /// <summary>
        /// A List is used, so Contains is a linear search under the default equality comparer.
        /// </summary>
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { lock (items) return items.Count; }
        }

        public object SyncRoot => items;

        public bool IsSynchronized => true;

        public bool TryAdd(T item)
        {
            lock (items)
            {
                // A duplicate is refused only while it is still queued; once taken, it can be
                // added again. BlockingCollection.Add throws on a refusal, while TryAdd returns
                // false.
                if (items.Contains(item)) return false;
                items.Add(item);
                return true;
            }
        }

        public bool TryTake(out T item)
        {
            lock (items)
            {
                // An empty queue yields default and false.
                item = items.Count > 0 ? items[0] : default;
                if (items.Count == 0) return false;
                // RemoveAt(0) shifts every remaining item, so each take costs time in proportion
                // to the queue length.
                items.RemoveAt(0);
                return true;
            }
        }

        public T[] ToArray()
        {
            // This returns a snapshot, so enumerating it is unaffected by later adds and takes.
            lock (items) return items.ToArray();
        }

        public void CopyTo(T[] array, int index) => ToArray().CopyTo(array, index);

        void ICollection.CopyTo(Array array, int index) => ToArray().CopyTo(array, index);

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ToArray()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
