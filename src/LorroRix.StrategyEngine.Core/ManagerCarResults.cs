/*
 * Singleton registry of car results keyed by CarId, which refuses any result whose car number is
 * already present. The Instance getter uses the base lock, so creating the singleton and accessing
 * items are serialized together.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core;

public class ManagerCarResults : ManagerBase<ISeCarResult>
{
	private ManagerCarResults()
	{
	}

	private static ManagerCarResults? _instance;

	public static ManagerCarResults Instance
	{
		get
		{
			lock (ManagerBase<ISeCarResult>.Padlock)
			{
				_instance ??= new ManagerCarResults();
			}
			return _instance;
		}
	}

	public override void SetValue(ISeCarResult? newValue)
	{
		if (newValue != null)
		{
			// Any stored result with the same car number, including one for the same CarId, blocks
			// the new value, so an existing result is never replaced through this method.
			if (GetCarResultByCarNumber(newValue.CarNumber) is not null)
			{
				Logger.Warn($"The car {newValue.CarNumber} already exist.");
				return;
			}
			base.SetValue(newValue);
		}
	}

	public ISeCarResult? GetCarResultByCarNumber(string carNumber)
	{
		ISeCarResult? carResult = null;
		lock (ManagerBase<ISeCarResult>.Padlock)
		{
			foreach (ISeCarResult c in Values)
			{
				if (c.CarNumber == carNumber)
				{
					carResult = c;
					break;
				}
			}
		}
		return carResult;
	}

	protected override ulong GetId(ISeCarResult value)
	{
		return (ulong)value.CarId;
	}
}
