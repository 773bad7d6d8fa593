/*
 * Keyed cache contract covering plain or loader-backed reads, writes with optional expiration,
 * existence checks, removal and clearing.
 */
using System;

namespace Atom.Mvp.Cache
{
    public interface ICacheManager
    {
        T Get<T>(string key);

        T Get<T>(string key, Func<T> getDataFromDataSource, bool addToCacheIfFoundInDataSource, int expirationPeriode = 0);

        void Set(string key, object data, int expirationPeriode = 0);

        bool Exists(string key);

        void Remove(string key);

        void Clear();
    }
}
