/*
 * Singleton registry of custom views keyed by Id, with static name lookups that scan the views
 * under the shared lock.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core;

public class ManagerCustomViews : ManagerBase<ISeCustomView>
{
	private ManagerCustomViews()
	{
	}

	private static ManagerCustomViews? _instance;

	public static ManagerCustomViews Instance
	{
		get
		{
			lock (ManagerBase<ISeCustomView>.Padlock)
			{
				_instance ??= new ManagerCustomViews();
			}
			return _instance;
		}
	}

	public static long GetCustomViewId(string viewName)
	{
		lock (ManagerBase<ISeCustomView>.Padlock)
		{
			Dictionary<ulong, ISeCustomView>.ValueCollection source = ManagerBase<ISeCustomView>.Items.Values;
			// Returns the Id of the first view with that name in enumeration order, or -1 when
			// none matches or the name is null.
			long viewId = -1L;
			if (source != null && viewName != null)
			{
				foreach (ISeCustomView v in source)
				{
					if (v.Name == viewName)
					{
						viewId = v.Id;
						break;
					}
				}
			}
			return viewId;
		}
	}

	public static bool ContainsCustomView(string viewName, IEnumerable<ISeCustomView>? views = null)
	{
		lock (ManagerBase<ISeCustomView>.Padlock)
		{
			// With no list given, the live stored values are scanned; a supplied list is also
			// scanned while holding the lock.
			views ??= ManagerBase<ISeCustomView>.Items.Values;
			bool res = false;
			if (views != null && viewName != null)
			{
				foreach (ISeCustomView view in views)
				{
					if (view.Name == viewName)
					{
						res = true;
						break;
					}
				}
			}
			return res;
		}
	}

	protected override ulong GetId(ISeCustomView value)
	{
		return (ulong)value.Id;
	}
}
