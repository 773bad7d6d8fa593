/*
 * Holds objects of type V in a thread-safe dictionary keyed by K. AddValue ignores null and calls
 * SetReadOnly(this) on each value before storing it, and GetValue returns null when the key is
 * absent.
 */
using System.Collections.Concurrent;

namespace Atom.Mvp;

public class DataManagerConcurrentDictionnaryReadOnly<K, V> : IReadOnlyDataManager<K, V>
    where V : class, IReadOnlyObjectBase, new()
{
    #region Constructors

    public DataManagerConcurrentDictionnaryReadOnly()
    {
        _innerCollection = new ConcurrentDictionary<K, V>();
    }

    #endregion

    #region Fields / Properties (il est autorisé de violer la régle du dessus pour accéder aux propriétés/méthode dérivées)

    protected readonly ConcurrentDictionary<K, V> _innerCollection;
    public IEnumerable<V> Values => _innerCollection.Values;

    #endregion

    #region Methods

    public V GetValue(K key)
    {
        var value = default(V);
        if (_innerCollection.TryGetValue(key, out value)) return value;
        return default(V);
    }

    public virtual void AddValue(K key, V value)
    {
        if (value == null) return;
        value.SetReadOnly(this);
        // AddOrUpdate stores the new value whether or not the key already exists, so a second
        // AddValue with the same key replaces the first.
        _innerCollection.AddOrUpdate(key, value, (k, p) => value);
    }

    public virtual void DeleteValue(K key)
    {
        var value = default(V);
        _innerCollection.TryRemove(key, out value);
    }

    public virtual void Clear()
    {
        _innerCollection.Clear();
    }

    #endregion
}
