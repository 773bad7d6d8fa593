using System.Collections.Generic;

namespace LorroRix.DataStream.Impl;

/// <summary>
/// This class helps to find a lap number to a Timestamp 
/// </summary>
public sealed class LapNumberFinder
{
	#region Private fields

	/// <summary>
	/// This dictionary holds the car id specific LapNumberFinderItems
	/// </summary>
	private Dictionary<long, LapNumberFinderItem> _lapNumbersByCar;

	#endregion Private fields

	#region Constructors
	/// <summary>
	/// Constructor
	/// </summary>
	public LapNumberFinder()
	{
		_lapNumbersByCar = new Dictionary<long, LapNumberFinderItem>();
	}
	#endregion Constructors

	#region Public methods

	/// <summary>
	/// Updates the lapnumber to a timestamp
	/// </summary>
	/// <param name="carId">CarId.</param>
	/// <param name="lapNum">LapNumber</param>
	/// <param name="timestamp">Timestamp</param>
	public void UpdateLapNumber(long carId, int lapNum, long timestamp)
	{
		// Car ids of zero or below and negative lap numbers are silently ignored.
		if (carId <= 0 || lapNum < 0)
		{
			return;
		}

		if (_lapNumbersByCar.TryGetValue(carId, out LapNumberFinderItem item))
		{
			// A null item is replaced only locally and never stored, so the added lap is lost for
			// that car.
			if (item == null)
				item = new LapNumberFinderItem();

			item.Add(timestamp, lapNum);
		}
		else
		{
			// First passing for a car creates its item before adding the lap.
			_lapNumbersByCar[carId] = new LapNumberFinderItem();
			_lapNumbersByCar[carId].Add(timestamp, lapNum);
		}
	}

	/// <summary>
	/// Gets the last timestamp for a car from the LapNumberFinder function
	/// </summary>
	/// <param name="carId">CarId</param>
	/// <returns>Returns the timestamp or -1 if nothing was found</returns>
	public long GetLastTimestamp(long carId)
	{
		// Returns -1 both for unknown cars and for null items.
		if (_lapNumbersByCar.TryGetValue(carId, out LapNumberFinderItem item))
		{
			if (item == null)
				return -1;
			return item.MaxTimestamp;
		}
		else
		{
			return -1;
		}
	}

	/// <summary>
	/// Gets the lapnumber to a timestamp.
	/// </summary>
	/// <param name="carId">CarId</param>
	/// <param name="timestamp">Timestamp</param>
	/// <returns>LapNumber</returns>
	public int GetLapNumberFromTimestamp(long carId, long timestamp)
	{
		// Car id zero passes this check here although UpdateLapNumber never stores it.
		if (carId < 0 || timestamp < 0)
		{
			return -1;
		}

		if (_lapNumbersByCar.TryGetValue(carId, out LapNumberFinderItem item) )
		{
			// MinTimestamp of zero means no passing was ever added, so lap 1 is assumed.
			if (item == null || item.MinTimestamp == 0)
				return 1;

			int lapNum = item.GetLap(timestamp);
			if (lapNum > -1)
			{
				// found lap exactly.
				// send this lap number
				return lapNum;
			}
			else if (timestamp >= item.MaxTimestamp && item.MaxTimestamp > 0)
			{
				// Last passing drivin until now is at Pit Line.
				// So the next time will be next lap
				return item.GetLap(item.MaxTimestamp) + 1;
			}
			else if (timestamp < item.MinTimestamp && item.MinTimestamp > 0)
			{
				// A timestamp before the first known passing takes that first passing's lap, e.g.
				// first passing 5000 at lap 3 and query 4000 gives 3.
				return item.GetLap(item.MinTimestamp);
			}

			// not found exactly. 
			// Try to find lap number
			return item.FindLap(timestamp);
		}
		else
		{
			// AK received lap time in the first lap without sending  before LAP-Command!
			// Maybe we get the LapCount if this branche is never hitten
			// but think by time.... it is more important to hit brache one.
			return 1;
		}
	}

	/// <summary>
	/// Clears the LapNumberFinder for all cars
	/// </summary>
	public void Reset()
	{
		// Clears every car, typically between sessions; afterwards all lookups fall back to lap 1.
		_lapNumbersByCar.Clear();
	}
	#endregion Public methods
}
