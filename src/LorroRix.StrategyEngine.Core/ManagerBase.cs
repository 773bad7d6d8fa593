/*
 * Generic base for in-memory registries: values are stored under an id that each subclass derives
 * through GetId, and every read and write takes one lock. Items and Padlock are static on the
 * generic type, so each closed type T has a single dictionary and lock shared by all instances and
 * subclasses using that T.
 */
using NLog;

namespace LorroRix.StrategyEngine.Core;

public abstract class ManagerBase<T>
	where T : class
{
	protected static readonly Dictionary<ulong, T> Items = new();
	protected static readonly object Padlock = new();

	protected NLog.ILogger Logger { get; private set; }

	protected ManagerBase()
	{
		this.Logger = SeLogger.Instance.Logger;
	}

	public T? GetFirst()
	{
		lock (Padlock)
		{
			if (Items.Count > 0)
			{
				// Returns whichever value the dictionary enumerates first, or null when it is
				// empty.
				return Items.Values.First();
			}
		}
		return null;
	}

	/// <summary>
	/// Returns a copy of the dictionary's values taken under the lock.
	/// </summary>
	public IEnumerable<T> Values
	{
		get
		{
			lock (Padlock)
			{
				return Items.Values.ToList();
			}
		}
	}

	public int Count
	{
		get
		{
			lock (Padlock)
			{
				return Items.Values.Count;
			}
		}
	}

	public void SetValues(IEnumerable<T>? newValues)
	{
		if (newValues != null)
		{
			foreach (T v in newValues)
			{
				SetValue(v);
			}
		}
	}

	public T? GetValue(ulong id)
	{
		lock (Padlock)
		{
			Items.TryGetValue(id, out T? value);
			return value;
		}
	}

	protected abstract ulong GetId(T value);

	public virtual void SetValue(T? newValue)
	{
		if (newValue != null)
		{
			// The id is computed outside the lock. A new id is inserted and an existing id is
			// overwritten.
			ulong id = GetId(newValue);
			lock (Padlock)
			{
				if (Items.ContainsKey(id))
				{
					Items[id] = newValue;
				}
				else
				{
					Items.Add(id, newValue);
				}
			}
		}
	}

	public void Clear()
	{
		lock (Padlock)
		{
			Items.Clear();
		}
	}
}
