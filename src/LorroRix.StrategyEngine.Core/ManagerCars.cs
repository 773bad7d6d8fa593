/*
 * Singleton registry of cars keyed by Id, with filtered queries and a static helper that drops a
 * car by position. Insertion is refused when a car with the same number is already stored. The
 * query methods copy matches into new lists under the shared lock, so callers can iterate the
 * results without holding it.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core;

public class ManagerCars : ManagerBase<ISeCar>
{
	private ManagerCars()
	{
	}

	private static ManagerCars? _instance;

	public static ManagerCars Instance
	{
		get
		{
			lock (ManagerBase<ISeCar>.Padlock)
			{
				_instance ??= new ManagerCars();
			}
			return _instance;
		}
	}

	public static IEnumerable<ISeCar>? RemoveCar(IEnumerable<ISeCar>? cars, int index)
	{
		List<ISeCar>? list = null;
		if (cars != null)
		{
			// Builds a new list without the element at index; an out-of-range index yields a full
			// copy and null input gives null. The input is enumerated twice, once to size the
			// list.
			list = new List<ISeCar>(Math.Max(0, cars.Count() - 1));
			int position = 0;
			foreach (ISeCar v in cars)
			{
				if (position != index)
				{
					list.Add(v);
				}
				position++;
			}
		}
		return list;
	}

	public IEnumerable<ISeCar> GetWatchedCars()
	{
		List<ISeCar> watchedCars = new();
		lock (ManagerBase<ISeCar>.Padlock)
		{
			foreach (ISeCar c in Items.Values)
			{
				if (c.Watch)
				{
					watchedCars.Add(c);
				}
			}
		}
		return watchedCars;
	}

	public IEnumerable<ISeCar> GetNotWatchedCars()
	{
		List<ISeCar> notWatchedCars = new();
		lock (ManagerBase<ISeCar>.Padlock)
		{
			foreach (ISeCar c in Items.Values)
			{
				if (!c.Watch)
				{
					notWatchedCars.Add(c);
				}
			}
		}
		return notWatchedCars;
	}

	public IEnumerable<ISeCar> GetAllCars()
	{
		List<ISeCar> allCars = new();
		lock (ManagerBase<ISeCar>.Padlock)
		{
			foreach (ISeCar c in Items.Values)
			{
				allCars.Add(c);
			}
		}
		return allCars;
	}

	public List<string> GetCategories()
	{
		List<string> categories = new();
		lock (ManagerBase<ISeCar>.Padlock)
		{
			foreach (ISeCar c in Items.Values)
			{
				// Collects distinct non-null classes in dictionary enumeration order; Contains
				// scans the list so far for each car.
				if (!categories.Contains(c.Class) && c.Class is not null)
				{
					categories.Add(c.Class);
				}
			}
		}
		return categories;
	}

	public override void SetValue(ISeCar? newValue)
	{
		if (newValue != null)
		{
			if (GetCarByNumber(newValue.CarNumber) is not null)
			{
				Logger.Warn($"The car {newValue.CarNumber} already exist.");
				return;
			}
			base.SetValue(newValue);
		}
	}

	public ISeCar? GetCarByNumber(string carNumber)
	{
		ISeCar? car = null;
		lock (ManagerBase<ISeCar>.Padlock)
		{
			// Values takes the same lock again, which a C# lock allows on the same thread, and
			// returns a snapshot. The first car with the number wins.
			foreach (ISeCar c in Values)
			{
				if (c.CarNumber == carNumber)
				{
					car = c;
					break;
				}
			}
		}
		return car;
	}

	protected override ulong GetId(ISeCar value)
	{
		return (ulong)value.Id;
	}
}
