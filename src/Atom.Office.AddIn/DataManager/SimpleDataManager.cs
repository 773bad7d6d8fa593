/*
 * Keyed store that derives each value's key with a function supplied by the subclass, so callers
 * add, replace and delete by value alone. Every read and write takes one lock that subclasses can
 * also use, and storing a value under an existing key replaces the old one.
 */
using System;
using System.Collections.Generic;

namespace Atom.Office.AddIn.DataManager
{
    public class SimpleDataManager<K, T> where T : class
    {
        /// <summary>
        /// Protected so subclasses can make multi-step changes under the same lock; C# locks are
        /// reentrant, so the nested lock taken by Values does not deadlock.
        /// </summary>
        protected readonly object Lock;
        private Dictionary<K, T> _values = null;
        protected SimpleDataManager(Func<T, K> getKey)
        {
            GetKey = getKey;
            _values = new Dictionary<K, T>();
            Lock = new object();
        }

        public Func<T, K> GetKey { get; }

        protected Dictionary<K, T> Values
        {
            get
            {
                lock (Lock)
                {
                    return _values;
                }
            }

            set
            {
                lock (Lock)
                {
                    _values = value;
                }
            }
        }

        /// <summary>
        /// Returns null for a missing key or when the map is null.
        /// </summary>
        public virtual T GetValue(K key)
        {
            lock (Lock)
            {
                if ( Values != null )
                {
                    Values.TryGetValue(key, out var value);
                    return value;
                }
                return null;
            }
        }

        public virtual void SetValue(T value)
        {
            // A null value is ignored here and in DeleteValue.
            if (value == null) return;
            lock (Lock)
            {
                Values[this.GetKey.Invoke(value)] = value;
            }
        }

        /// <summary>
        /// A null collection is ignored; later items overwrite earlier ones that map to the same
        /// key.
        /// </summary>
        public void SetValues(IEnumerable<T> values)
        {
            if (values == null)  return;
            lock (Lock)
            {
                foreach (T item in values)
                {
                    Values[this.GetKey.Invoke(item)] = item;
                }
            }
        }

        public virtual void DeleteValue(T value)
        {
            if (value == null)  return;
            lock (Lock)
            {
                Values.Remove(this.GetKey.Invoke(value));
            }
        }

    }//end of class
}
