/*
 * Keeps read-only items in the base concurrent dictionary keyed by item id, plus a second
 * concurrent index from parent id to the list of child ids. AddValue and DeleteValue update that
 * index as items are inserted and removed, and DeleteByParent drops a parent together with the
 * children listed for it. The GetValueByParent overloads use the index to rebuild a parent's
 * children. The child lists are plain Lists, so every read or write of them goes through the one
 * shared lockObject. Readers copy a list to an array under that lock, then look up the items
 * outside it.
 */
using System.Collections.Concurrent;

namespace Atom.Mvp;

/// <summary>
/// ReadOnly Hierarchical collection to data ready to use
/// </summary>
/// <typeparam name="PK">Mapper key </typeparam>
/// <typeparam name="VK">Item key  </typeparam>
/// <typeparam name="V">Item value </typeparam>
public class
    DataManagerHierarchicalConcurrentDictionnaryReadOnly<PK, VK, V> : DataManagerConcurrentDictionnaryReadOnly<VK, V>
    where V : class, IReadOnlyObjectBase, IParentIdItemId<PK, VK>, new()
{
    #region Constructors

    public DataManagerHierarchicalConcurrentDictionnaryReadOnly()
    {
        _mapperColection = new ConcurrentDictionary<PK, List<VK>>();
    }

    #endregion

    #region Fields / Properties

    /// <summary>
    /// Maps each parent id to its child item ids. DeleteValue can leave a list empty, and
    /// HasDataByParent reports such a parent as having no data.
    /// </summary>
    private readonly ConcurrentDictionary<PK, List<VK>> _mapperColection;

    /// <summary>
    /// One lock covers all child lists, since List&lt;T&gt; does not support concurrent writers.
    /// </summary>
    private object lockObject = new object();

    #endregion

    #region Methods

    public override void AddValue(VK key, V value)
    {
        if (value == null) return;
        value.SetReadOnly(this);
        if (!_innerCollection.ContainsKey(key))
        {
            if (_innerCollection.TryAdd(key, value))
            {
                List<VK> items = null;
                if (_mapperColection.TryGetValue(value.ParentId, out items))
                {
                    if (items != null)
                        lock (lockObject)
                        {
                            items.Add(value.ItemId);
                        }
                    else
                        _mapperColection[value.ParentId] = new List<VK> {
                            value.ItemId };
                }
                else
                {
                    // GetOrAdd lets threads adding the first children of the same parent share a
                    // single list.
                    items = _mapperColection.GetOrAdd(value.ParentId, _ => new List<VK>());
                    lock (lockObject)
                    {
                        items.Add(value.ItemId);
                    }
                }
            }
            else
            {
                // TryAdd fails when another thread adds the key after the check above; the value
                // then overwrites it, and the parent index is not updated.
                _innerCollection.AddOrUpdate(key, value, (k, p) => value);
            }
        }
        else
        {
            // An existing key only has its value replaced, so a changed ParentId is not moved to
            // the new parent's list.
            _innerCollection.AddOrUpdate(key, value, (k, p) => value);
        }
    }

    public override void DeleteValue(VK key)
    {
        var value = default(V);
        if (_innerCollection.TryRemove(key, out value) && value != null)
        {
            List<VK> items = null;
            if (_mapperColection.TryGetValue(value.ParentId, out items))
                if (items != null)
                    lock (lockObject)
                    {
                        items.Remove(value.ItemId);
                    }
        }
    }

    public void DeleteByParent(PK pId)
    {
        List<VK> oIds = null;
        if (_mapperColection.TryGetValue(pId, out oIds))
        {
            var keys = (VK[]?)null;
            lock (lockObject)
            {
                // The ids are copied under the lock so that the removals below run without holding
                // it.
                keys = oIds.ToArray();
            }

            foreach (var key in keys)
            {
                var value = default(V);
                _innerCollection.TryRemove(key, out value);
            }

            var items = (List<VK>?)null;
            _mapperColection.TryRemove(pId, out items);
        }
    }

    public IList<V> GetValueByParent(PK pId)
    {
        if (_mapperColection.TryGetValue(pId, out var oIds))
        {
            var datas = new List<V>();
            var keys = (VK[]?)null;
            lock (lockObject)
            {
                keys = oIds.ToArray();
            }

            foreach (var key in keys)
            {
                var value = GetValue(key);
                if (value != null) datas.Add(value);
            }

            return datas;
        }

        // An unknown parent returns null, while a known parent whose children were deleted returns
        // an empty list.
        return null;
    }

    public bool HasDataByParent(PK pId)
    {
        return _mapperColection.TryGetValue(pId, out var oIds) && oIds != null && oIds.Count > 0;
    }

    public IList<V> GetValueByParent(PK pId, Func<V, bool> filterPredicate)
    {
        // A null predicate falls back to the unfiltered overload, so it returns every child.
        if (filterPredicate == null) return GetValueByParent(pId);
        if (_mapperColection.TryGetValue(pId, out var oIds))
        {
            var datas = new List<V>();
            var keys = (VK[]?)null;
            lock (lockObject)
            {
                keys = oIds.ToArray();
            }

            foreach (var key in keys)
            {
                var value = GetValue(key);
                if (value != null && filterPredicate(value)) datas.Add(value);
            }

            return datas;
        }

        return null;
    }


    public override void Clear()
    {
        base.Clear();
        _mapperColection?.Clear();
    }

    #endregion
}
