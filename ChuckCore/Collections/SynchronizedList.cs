using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ChuckCore.Collections
{
    /// <summary>
    /// A list that many threads may fill and read at once. Enumeration walks a copy taken under
    /// the lock, so the list may grow while a caller enumerates.
    /// </summary>
    public class SynchronizedList<T> : IEnumerable<T>
    {
        private readonly List<T> _list;
        private readonly object _syncLock = new object();

        /// <summary>
        /// Raised after each change, so handlers already see the new content.
        /// </summary>
        public event EventHandler ListChanging;

        public SynchronizedList(int capacity)
        {
            _list = new List<T>(capacity);
        }

        public int Count
        {
            get
            {
                lock (_syncLock)
                {
                    return _list.Count;
                }
            }
        }

        public void Add(T item)
        {
            lock (_syncLock)
            {
                _list.Add(item);
            }

            ListChanging?.Invoke(this, EventArgs.Empty);
        }

        public void AddRange(IEnumerable<T> items)
        {
            lock (_syncLock)
            {
                _list.AddRange(items);
            }

            ListChanging?.Invoke(this, EventArgs.Empty);
        }

        public List<TResult> GetListOfType<TResult>()
        {
            lock (_syncLock)
            {
                return _list.OfType<TResult>().ToList();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_syncLock)
            {
                return _list.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
