using System.Collections.Generic;
using System.Linq;

namespace LorroRix.DataStream.Impl;

using StaticData;
/// <summary>
/// Saves the last passings for one car
/// </summary>
internal class LastX2TimeSaver
{
	#region Private fields

	/// <summary>
	/// This dictionary holds the carId specific lastlap items
	/// </summary>
	private Dictionary<long, SortedList<TimeType, LastX2TimeSaverItem>> _lastX2times;
	/// <summary>
	/// All access to the nested dictionary and sorted lists goes through this single lock.
	/// </summary>
	private object _lock = new object();
	#endregion Private fields

	#region Constructors
	/// <summary>
	/// Constructor
	/// </summary>
	public LastX2TimeSaver()
	{
		_lastX2times = new Dictionary<long, SortedList<TimeType, LastX2TimeSaverItem>>();
	}
	#endregion Constructors

	#region Public methods

	/// <summary>
	/// Sets the passing for the car timestamp
	/// </summary>
	/// <param name="carId">the car Id.</param>
	/// <param name="passingTime">The timestamp for this lap.</param>
	/// <param name="lapNumber">The lap number.</param>
	/// <param name="timeType">Lap start/Sector1/Sector2/Lap end</param>
	public void SetX2Time(long carId, long passingTime, int lapNumber, TimeType timeType)
	{
		lock (_lock)
		{
			LastX2TimeSaverItem item = new LastX2TimeSaverItem(
				carId,
				passingTime,
				lapNumber,
				timeType);

			// One entry per time type is kept, so a newer passing of the same type replaces the
			// older one.
			if (_lastX2times.TryGetValue(carId, out SortedList<TimeType, LastX2TimeSaverItem> lv) && lv != null)
			{
				if (!lv.ContainsKey(timeType))
				{
					lv.Add(timeType, item);
				}
				else
				{
					lv.Remove(timeType);
					lv.Add(timeType, item);
				}
			}
			else
			{
				SortedList<TimeType, LastX2TimeSaverItem> newLv = new SortedList<TimeType, LastX2TimeSaverItem>();
				newLv.Add(item.TimeType, item);
				_lastX2times[carId] = newLv;
			}
		}
	}

	/// <summary>
	/// Gets a x2time of the driver by time type.
	/// </summary>
	/// <returns>The x2 time by time type.</returns>
	/// <param name="carId">Car identifier.</param>
	/// <param name="timeType">Lap start/Sector1/Sector2/Lap end</param>
	public LastX2TimeSaverItem GetX2TimeByTimeType(long carId, TimeType timeType)
	{
		lock (_lock)
		{
			if (_lastX2times.TryGetValue(carId, out SortedList<TimeType, LastX2TimeSaverItem> lv) && lv != null && lv.TryGetValue(timeType, out LastX2TimeSaverItem result))
			{
				return result;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Gets the x2time of the driver for the time type following the given one.
	/// </summary>
	/// <returns>The x2 time of the next time type.</returns>
	/// <param name="carId">Car identifier.</param>
	/// <param name="timeType">Lap start/Sector1/Sector2/Lap end</param>
	public LastX2TimeSaverItem GetNextX2TimeByTimeType(long carId, TimeType timeType)
	{
		lock (_lock)
		{

			// Relies on TimeType values being consecutive, with L49 as the last one.
			TimeType nextType = timeType + 1;
			if (nextType > TimeType.L49)
			{
				return null;
			}

			// The lock is reentrant for the same thread, so this nested lock adds no blocking.
			lock (_lock)
			{
				if (_lastX2times.TryGetValue(carId, out SortedList<TimeType, LastX2TimeSaverItem> lv) && lv != null && lv.TryGetValue(nextType, out LastX2TimeSaverItem result))
				{
					return result;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Clears all time types of the car whose lap number is less than or equal to the given lap number.
	/// </summary>
	/// <param name="carId">Car identifier.</param>
	/// <param name="currentLapNumber">The lapnumber.</param>
	public void ClearLast(long carId, int currentLapNumber)
	{
		lock (_lock)
		{

			if (_lastX2times.TryGetValue(carId, out SortedList<TimeType, LastX2TimeSaverItem> lv) && lv != null)
			{
				// Copies the values first because removing from the list while enumerating it
				// would throw.
				foreach (LastX2TimeSaverItem item in lv.Values.ToArray())
				{
					// Removes every passing of the current or earlier laps, keeping only later
					// ones.
					if (item.LapNumber <= currentLapNumber)
					{
						lv.Remove(item.TimeType);
					}
				}
			}
		}
	}
	#endregion Public methods

}
