/*
 * Keeps a ListCloneable<T> as its value and takes Lock on every access. The setter, Add and
 * AddRange store Clone() results, while the getter returns the stored item itself. Add ignores
 * null, but AddRange calls Clone on each item and throws on a null one.
 */
using Atom.Core;

namespace Atom.Mvp;

public class DataManagerList<T> : DataManagerXml<ListCloneable<T>>
    where T : class, ICloneable
{
    #region Constructor

    public DataManagerList()
    {
    }

    #endregion

    #region Methods

    public T this[int index]
    {
        get
        {
            lock (Lock)
            {
                return Value[index];
            }
        }
        set
        {
            lock (Lock)
            {
                Value[index] = (T)value.Clone();
            }
        }
    }

    public virtual void Clear()
    {
        lock (Lock)
        {
            Value.Clear();
        }
    }

    public virtual void Add(T item)
    {
        lock (Lock)
        {
            if (item != null) Value.Add((T)item.Clone());
        }
    }

    public virtual void AddRange(IEnumerable<T> items)
    {
        lock (Lock)
        {
            foreach (var item in items) Value.Add((T)item.Clone());
        }
    }

    public virtual void Remove(T item)
    {
        lock (Lock)
        {
            Value.Remove(item);
        }
    }

    #endregion
}
