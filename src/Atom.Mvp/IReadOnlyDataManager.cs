/*
 * Keyed store of read-only values that can be enumerated, fetched, added or deleted by key, and
 * cleared; it extends the non-generic form.
 */
using Atom.Core;
using Atom.Core.Data;
using System.Collections.Generic;

namespace Atom.Mvp
{
    public interface IReadOnlyDataManager<K, V> : IReadOnlyDataManager where V : IReadOnlyObjectBase, System.ICloneable, new()
    {

        IEnumerable<V> Values { get; }

        V GetValue(K key);

        void AddValue(K key, V value);

        void DeleteValue(K key);

        void Clear();
    }
}
