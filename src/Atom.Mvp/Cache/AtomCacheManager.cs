using System;
using System.Runtime.Caching;
using System.Linq;

namespace Atom.Mvp.Cache
{
	/// <summary>
	/// Atom Cache Manager
	/// </summary>
	public class AtomCacheManager : ICacheManager
	{
		private int defaultExpirationPeriode;

		private object lockCache = new object();

		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="defaultExpirationPeriode">Durée de vie du cache en minute</param>
		public AtomCacheManager(int defaultExpirationPeriode)
		{
			// Zero means the default of 120 minutes; negative values are kept as given.
			this.defaultExpirationPeriode = (defaultExpirationPeriode == 0 ? 120 : defaultExpirationPeriode);
		}

		private ObjectCache CacheRunTime
		{
			get
			{
				// All instances share the process-wide MemoryCache.Default, so the keys of
				// different managers share one namespace.
				return MemoryCache.Default;
			}
		}

		/// <summary>
		/// Get
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <returns></returns>
		public T Get<T>(string key)
		{
			lock (lockCache)
			{
				if (string.IsNullOrEmpty(key))
				{
					return default(T);
				}
				// Throws InvalidCastException when the stored value is not a T; a missing key
				// gives the default value of T.
				var value = CacheRunTime[key];
				return value == null ? default(T) : (T)value;
			}
		}

		/// <summary>
		/// Get
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="getDataFromDataSource"></param>
		/// <param name="addToCacheIfFoundInDataSource"></param>
		/// <param name="expirationPeriode"></param>
		/// <returns></returns>
		public T Get<T>(string key, Func<T> getDataFromDataSource, bool addToCacheIfFoundInDataSource, int expirationPeriode = 0)
		{
			// Exists and Set take the same lock again; Monitor locks are re-entrant, so this does
			// not deadlock.
			lock (lockCache)
			{
				if (Exists(key))
				{
					return Get<T>(key);
				}
				else
				{
					if (getDataFromDataSource != null)
					{
						// The loader runs while the lock is held, so a slow source blocks all
						// cache access for its duration.
						var data = getDataFromDataSource();
						if (addToCacheIfFoundInDataSource)
						{
							// A null result is returned but never stored, because Set ignores null
							// data.
							Set(key, data, (expirationPeriode == 0 ? defaultExpirationPeriode : expirationPeriode));
						}
						return data;
					}
					return default(T);
				}
			}
		}

		/// <summary>
		/// Set
		/// </summary>
		/// <param name="key"></param>
		/// <param name="data"></param>
		/// <param name="expirationPeriode">Durée de vie en minute</param>
		public void Set(string key, object data, int expirationPeriode = 0)
		{
			lock (lockCache)
			{
				if (data == null || string.IsNullOrEmpty(key)) return;
				CacheItemPolicy policy = new CacheItemPolicy();
				expirationPeriode = ((expirationPeriode == 0) ? (defaultExpirationPeriode) : expirationPeriode);
				// Absolute expiration: the item is dropped when the time runs out, whatever its
				// use. Example: 120 set at 10:00 expires at 12:00.
				policy.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(expirationPeriode);
				CacheRunTime.Set(new CacheItem(key, data), policy);
			}
		}

		/// <summary>
		/// Exists
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool Exists(string key)
		{
			lock (lockCache)
			{
				if (string.IsNullOrEmpty(key)) return false;
				return CacheRunTime.Contains(key);
			}
		}

		/// <summary>
		/// Remove
		/// </summary>
		/// <param name="key"></param>
		public void Remove(string key)
		{
			lock (lockCache)
			{
				if (string.IsNullOrEmpty(key))
				{
					return;
				}
				CacheRunTime.Remove(key);
			}
		}

		/// <summary>
		/// Clear
		/// </summary>
		public void Clear()
		{
			lock (lockCache)
			{
				foreach (var item in CacheRunTime)
				{
					// Removes each key while enumerating; MemoryCache enumerates a snapshot, so
					// removal during the loop is allowed.
					Remove(item.Key);
				}
			}
		}
	}
}
