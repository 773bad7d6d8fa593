/*
 * Singleton registry of events keyed by Id. GetId() reports the Id of the first stored event, or
 * -1 when no event is stored.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core;

public class ManagerEvents : ManagerBase<ISeEvent>
{
	private ManagerEvents()
	{
	}

	private static ManagerEvents? _instance;

	public static ManagerEvents Instance
	{
		get
		{
			lock (ManagerBase<ISeEvent>.Padlock)
			{
				_instance ??= new ManagerEvents();
			}
			return _instance;
		}
	}

	public long GetId()
	{
		ISeEvent? evt = Instance.GetFirst();
		if (evt is null)
			return -1;

		return evt.Id;
	}

	protected override ulong GetId(ISeEvent value)
	{
		return (ulong)value.Id;
	}
}
