/*
 * Stores items keyed by ItemId in the inherited dictionary and keeps a second index from ParentId
 * to child item ids; both maps are changed only while holding Lock. SetItem stores, and the
 * getters return, the result of Clone() rather than the instance passed in or held in the map.
 * SetValue rebuilds both maps by feeding every item through SetItem, and RemoveItem updates the
 * parent index before it deletes the item.
 */
using Atom.Core;

namespace Atom.Mvp;

public abstract class DataManagerDictionary<T> : DataManager<SerializableDictionary<Guid, T>>
    where T : class, ICloneable, IParentIdItemId, new()
{
    /// <summary>
    /// Maps a ParentId to the ids of its items. A parent's list is dropped once it becomes empty,
    /// so no parent key holds an empty list.
    /// </summary>
    protected readonly SerializableDictionary<Guid, List<Guid>> _parentIdDictionary = new SerializableDictionary<Guid, List<Guid>>();

    #region Methods

    public T GetItem(Guid itemId)
    {
        T item = null;

        lock (Lock)
        {
            T originalItem = null;
            if (Value.TryGetValue(itemId, out originalItem) && originalItem != null) item = (T)originalItem.Clone();
        }

        return item;
    }

    public IEnumerable<T> GetItemsByParenId(Guid parentId, bool sorted = false)
    {
        List<T> items;
        lock (Lock)
        {
            List<Guid> mapIds;
            if (_parentIdDictionary.TryGetValue(parentId, out mapIds))
            {
                items = new List<T>(mapIds.Count);
                foreach (var id in mapIds)
                {
                    T originalItem;
                    // Ids whose item is missing or null are skipped, so the result can hold fewer
                    // items than the index lists.
                    if (Value.TryGetValue(id, out originalItem) && originalItem != null)
                        items.Add((T)originalItem.Clone());
                }

                // Sort uses the default comparer, so when sorted is true T must implement
                // IComparable, or List.Sort throws InvalidOperationException once two or more
                // items are compared.
                if (sorted) items.Sort();
            }
            else
            {
                items = new List<T>(0);
            }
        }

        return items;
    }

    public override void SetValue(SerializableDictionary<Guid, T> value)
    {
        lock (Lock)
        {
            // Starts from an empty dictionary and index so that SetItem indexes every item by parent.
            base.SetValue(new SerializableDictionary<Guid, T>());
            _parentIdDictionary.Clear();
            foreach (var itemMap in value.Values) SetItem(itemMap);
        }
    }

    public void SetItem(T item)
    {
        if (item != null)
            lock (Lock)
            {
                var clone = (T)item.Clone();
                var isNew = false;

                if (Value.ContainsKey(clone.ItemId))
                {
                    Value[clone.ItemId] = clone; // Mise à jour
                }
                else
                {
                    Value.Add(clone.ItemId, clone); // Ajout
                    isNew = true;
                }

                // Only a new ItemId is indexed. An update that gives an existing item a new
                // ParentId leaves its id under the parent it was first stored with.
                if (isNew)
                {
                    List<Guid> listId;
                    if (_parentIdDictionary.TryGetValue(clone.ParentId, out listId))
                    {
                        if (!listId.Contains(clone.ItemId)) listId.Add(clone.ItemId);
                    }
                    else
                    {
                        var newList = new List<Guid>();
                        newList.Add(clone.ItemId);
                        _parentIdDictionary.Add(clone.ParentId, newList);
                    }
                }
            }
    }

    public void RemoveItem(Guid itemId)
    {
        lock (Lock)
        {
            T item;
            if (Value.TryGetValue(itemId, out item))
            {
                List<Guid> mapItemIds;
                if (item != null && _parentIdDictionary.TryGetValue(item.ParentId, out mapItemIds))
                    if (mapItemIds != null)
                    {
                        mapItemIds.Remove(itemId);
                        if (mapItemIds.Count == 0) _parentIdDictionary.Remove(item.ParentId);
                    }

                Value.Remove(itemId);
            }
        }
    }

    public void Reset()
    {
        lock (Lock)
        {
            Value.Clear();
            _parentIdDictionary?.Clear();
        }
    }

    #endregion
}
