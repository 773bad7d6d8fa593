/*
 * Keeps values in two views at once: a dictionary of per-key lists and one flat
 * CrossThreadBindingList that UI bindings can observe. Add, Update and Remove change the key's
 * list under the dictionary lock, then mirror the change in the flat list under a second lock; the
 * two locks are never held at the same time. BeginUpdate and EndUpdate turn the flat list's
 * notifications off and back on. RefreshData then raises a single reset, as ClearData does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// Cross thread binding list
    /// </summary>
    public class ChunkBindingList<TKey, TValue>
    {
        /// <summary>
        /// Initial capacity given to each new per-key list; it places no limit on how many values a
        /// key holds.
        /// </summary>
        private int _chunkSize;

        /// <summary>
        /// Guarded by _dictionaryLock. After SortData, a key's list order can differ from the order
        /// in Data.
        /// </summary>
        private Dictionary<TKey, List<TValue>> _dataByKey;

        /// <summary>
        /// Flat list of every added value, guarded by _collectionBindingLock and exposed as Data
        /// for binding.
        /// </summary>
        private CrossThreadBindingList<TValue> _data;

        private object _collectionBindingLock = new object();

        private object _dictionaryLock = new object();

        /// <summary>
        /// True between BeginUpdate and EndUpdate; it is volatile and is also written under
        /// _collectionBindingLock.
        /// </summary>
        private volatile bool _isUpdating;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="chunkSize">Chunk Size</param>
        public ChunkBindingList(int chunkSize)
        {
            this._chunkSize = chunkSize;
            // With no explicit context, the inner list uses the SynchronizationContext that is
            // current on the constructing thread.
            this._data = new CrossThreadBindingList<TValue>();
            this._dataByKey = new Dictionary<TKey, List<TValue>>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="chunkSize">Chunk Size</param>
        /// <param name="asyncMode">Events raised with Post instead of Send</param>
        /// <param name="synchronizationContext">Synchronization context</param>
        public ChunkBindingList(int chunkSize, bool asyncMode, SynchronizationContext synchronizationContext)
        {
            this._chunkSize = chunkSize;
            // When asyncMode is true, list-changed events are posted to the context; otherwise
            // they are sent, and the caller waits for them.
            this._data = new CrossThreadBindingList<TValue>(asyncMode, synchronizationContext);
            this._dataByKey = new Dictionary<TKey, List<TValue>>();
        }

        /// <summary>
        /// Data binding list
        /// </summary>
	    public BindingList<TValue> Data => _data;

        /// <summary>
        /// Gets data by key
        /// </summary>
	    public Dictionary<TKey, List<TValue>> DataByKey => _dataByKey;

        /// <summary>
        /// Gets safe copy of data enumerable
        /// </summary>
	    public IList<TValue> SafeDataCopy
        {
            get
            {
                lock (_collectionBindingLock)
                {
                    // The array is taken under the lock, so later changes to Data do not show in
                    // it.
                    return _data?.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets safe copy of data by key
        /// </summary>
	    public Dictionary<TKey, List<TValue>> SafeDataByKeyCopy
        {
            get
            {
                // Each key gets a new list copied from its stored list, so callers can change the
                // result without touching the stored lists.
                Dictionary<TKey, List<TValue>> dictionary = new Dictionary<TKey, List<TValue>>();
                if (_dataByKey != null)
                {
                    lock (_dictionaryLock)
                    {
                        foreach (TKey key in _dataByKey.Keys)
                        {
                            dictionary.Add(key, new List<TValue>(_dataByKey[key]));
                        }
                    }
                }
                return dictionary;
            }
        }
        
        /// <summary>
        /// IsInitializing getter
        /// </summary>
        public bool IsInitializing
        {
            get
            {
                lock (_collectionBindingLock)
                {
                    return _isUpdating;
                }
            }
        }

        /// <summary>
        /// Clears all data
        /// </summary>
        public void ClearData()
        {
            // Notifications stay off while both collections are emptied. RefreshData then raises
            // one reset, so bound controls reload once rather than once per item.
            BeginUpdate();
            lock (_collectionBindingLock)
            {
                _data?.Clear();
            }

            lock (_dictionaryLock)
            {
                _dataByKey?.Clear();
            }
            EndUpdate();
            RefreshData();
        }  
        
        /// <summary>
        /// Tries to get list of values for given key
        /// </summary>
        public bool TryGetValue(TKey key, out List<TValue> value)
        {
            lock (_dictionaryLock)
            {
                // Returns the stored list itself, not a copy. Changes made to it after the lock is
                // released bypass both locks and are not mirrored in Data.
                return _dataByKey.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Adds data by key
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            lock (_dictionaryLock)
            {
                if (_dataByKey.TryGetValue(key, out var valuesByKey))
                {
                    if (valuesByKey != null)
                    {
                        valuesByKey.Add(value);
                    }
                    else
                    {
                        valuesByKey = new List<TValue>(_chunkSize) { value };
                    }
                }
                else
                {
                    _dataByKey.Add(key, new List<TValue>(_chunkSize) { value });
                }
            }
            // Data is appended in every branch, after the dictionary lock is released, so a reader
            // can briefly see the value in the key's list but not yet in Data.
            lock (_collectionBindingLock)
            {
                _data.Add(value);
            }
        }

        /// <summary>
        /// Updates data by key
        /// </summary>
        public void Update(TKey key, TValue value, Func<TValue, TValue, bool> searchCriteriaUpdate)
        {
            // Replaces the first entry for which searchCriteriaUpdate(existing, value) is true,
            // in the key's list and in Data. When nothing matches, or the criteria is null, the
            // value is appended and also added to Data. Example: key A holds [x1, x2] and the
            // criteria matches x2; the list becomes [x1, value] and value takes x2's place in Data.
            bool dataChanged = false;
            bool replaced = false;
            TValue oldValue = default(TValue);
            lock (_dictionaryLock)
            {
                if (_dataByKey.TryGetValue(key, out var valuesByKey))
                {
                    if (valuesByKey != null)
                    {
                        bool updated = false;
                        if (searchCriteriaUpdate != null)
                        {
                            for (int i = 0; i < valuesByKey.Count; i++)
                            {
                                TValue val = valuesByKey[i];
                                if (searchCriteriaUpdate(val, value))
                                {
                                    valuesByKey[i] = value;
                                    oldValue = val;
                                    replaced = true;
                                    updated = true;
                                    break;
                                }
                            }
                        }
                        if (!updated)
                        {
                            valuesByKey.Add(value);
                            dataChanged = true;
                        }
                    }
                    else
                    {
                        valuesByKey = new List<TValue>(_chunkSize) { value };
                        dataChanged = true;
                    }
                }
                else
                {
                    _dataByKey.Add(key, new List<TValue>(_chunkSize) { value });
                    dataChanged = true;
                }
            }
            // At most one of the two flags is true. An appended value is added to Data, while a
            // replaced one is located in Data by equality with the old value.
            if (dataChanged)
            {
                lock (_collectionBindingLock)
                {
                    _data.Add(value);
                }
            }
            else if (replaced)
            {
                lock (_collectionBindingLock)
                {
                    // IndexOf compares by equality, so the first item in Data that equals the old
                    // value is overwritten. If none is found, Data is left unchanged.
                    int index = _data.IndexOf(oldValue);
                    if (index >= 0)
                    {
                        _data[index] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Removes data by key
        /// </summary>
        public IList<TValue> Remove(TKey key, TValue value, Func<TValue, TValue, bool> searchCriteriaDelete)
        {
            // Removes at most one entry: the list is scanned from the end, and the scan stops at
            // the first match. If key A holds [x1, x2] and both match, only x2 is removed and
            // returned. An unknown key or a null list returns an empty result.
            List<TValue> valuesToDelete = new List<TValue>();
            lock (_dictionaryLock)
            {
                if (_dataByKey.TryGetValue(key, out var valuesByKey))
                {
                    if (valuesByKey == null)
                    {
                        return valuesToDelete;
                    }
                    for (int i = valuesByKey.Count - 1; i >= 0; i--)
                    {
                        var current = valuesByKey[i];
                        if (searchCriteriaDelete(current, value))
                        {
                            valuesByKey.RemoveAt(i);
                            valuesToDelete.Add(current);
                            break;
                        }
                    }
                }
            }
            
            if (valuesToDelete != null && valuesToDelete.Count > 0)
            {
                lock (_collectionBindingLock)
                {
                    foreach (TValue val in valuesToDelete)
                    {
                        // Data.Remove drops the first item equal to the removed value, which may
                        // be an equal entry that was added under another key.
                        _data.Remove(val);
                    }
                }
            }
            
            return valuesToDelete;
        }

        /// <summary>
        /// Removes data by key
        /// </summary>
        public IList<TValue> Remove(TKey key, Func<TValue, bool> searchCriteriaDelete)
        {
            // Unlike the other overload, this removes every matching entry. Scanning from the end
            // keeps indexes valid as RemoveAt shifts later items; for [a, b, c] with a and c
            // matching, c and then a are removed and returned in that order.
            List<TValue> valuesToDelete = new List<TValue>();
            lock (_dictionaryLock)
            {
                if (_dataByKey.TryGetValue(key, out var valuesByKey))
                {
                    if (valuesByKey == null)
                    {
                        return valuesToDelete;
                    }
                    for (int i = valuesByKey.Count - 1; i >= 0; i--)
                    {
                        var current = valuesByKey[i];
                        if (searchCriteriaDelete(current))
                        {
                            valuesByKey.RemoveAt(i);
                            valuesToDelete.Add(current);
                        }
                    }
                }
            }	        
            if (valuesToDelete != null && valuesToDelete.Count > 0)
            {
                lock (_collectionBindingLock)
                {
                    foreach (TValue val in valuesToDelete)
                    {
                        _data.Remove(val);
                    }
                }
            }
            return valuesToDelete;
        }

        /// <summary>
        /// Sorts data by key
        /// </summary>
        public void SortData(TKey key, Comparison<TValue> comparison)
        {
            // Only this key's list is reordered; Data keeps its order and raises no notification.
            lock (_dictionaryLock)
            {
                if (_dataByKey.TryGetValue(key, out var valuesByKey))
                {
                    if (valuesByKey == null)
                    {
                        return;
                    }
                    valuesByKey.Sort(comparison);
                }
            }
        }

        /// <summary>
        /// Call method before set data at once
        /// </summary>
        public void BeginUpdate()
        {
            // The flag and the inner list's notification switch are set in two separate steps, so
            // IsInitializing can be true just before events are suppressed.
            lock (_collectionBindingLock)
            {
                this._isUpdating = true;
            }
            _data.BeginUpdate();
        }

        /// <summary>
        /// Call method after set data at once
        /// </summary>
        public void EndUpdate()
        {
            lock (_collectionBindingLock)
            {
                // Turning notifications back on raises nothing by itself; call RefreshData so
                // bound views see the changes made during the update.
                _isUpdating = false;
            }
            _data.EndUpdate();
        }

        /// <summary>
        /// Refresh data
        /// </summary>
        public void RefreshData()
        {
            // Raises a single Reset list-changed event, which is marshalled through the inner
            // list's synchronization context.
            _data.ResetBindings();
        }
    }
}
