using System.Collections.Generic;

namespace LorroRix.DataStream.Impl;

/// <summary>
/// Item for LapNumberFinder function
/// </summary>
internal sealed class LapNumberFinderItem
{
	#region Properties

	/// <summary>
	/// The max found timestamp for a car
	/// </summary>
	public long MaxTimestamp { get; set; }

	/// <summary>
	/// The min found timestamp for a car
	/// </summary>
	public long MinTimestamp { get; set; }
	#endregion Properties

	#region Private Variables
	/// <summary>
	/// The sorted list for all lap timestamps
	/// </summary>
	private SortedList<long, int> _laps = new SortedList<long, int>();
	#endregion Private Variables

	#region Public methods

	/// <summary>
	/// Adds a timestamp to the _Lap dictionary
	/// </summary>
	/// <param name="timestamp"></param>
	/// <param name="lapNum"></param>
	public void Add(long timestamp, int lapNum)
	{
		// A timestamp already known only updates its lap number; Min and Max stay unchanged.
		if (!_laps.TryGetValue(timestamp, out int tslapNum))
		{
			_laps.Add(timestamp, lapNum);
			if (timestamp > MaxTimestamp)
			{
				MaxTimestamp = timestamp;
			}
			// MinTimestamp starts at zero, so the first positive timestamp always becomes the
			// minimum.
			if (timestamp < MinTimestamp || MinTimestamp <= 0)
			{
				MinTimestamp = timestamp;
			}
		}
		else if (tslapNum != lapNum)
		{
			_laps[timestamp] = lapNum;
		}
	}

	/// <summary>
	/// Gets the lap number for a given Timestamp
	/// </summary>
	/// <param name="timestamp">Timestamp</param>
	/// <returns>Returns the lap number or -1 if the timestamp is unknown</returns>
	public int GetLap(long timestamp)
	{
		if (_laps.TryGetValue(timestamp, out int lapNum))
		{
			return lapNum;
		}
		else
		{
			return -1;
		}
	}
	/// <summary>
	/// Gets the lap number for a timestamp or nearby
	/// </summary>
	/// <param name="timestamp">The timestamp</param>
	/// <returns></returns>
	public int FindLap(long timestamp)
	{
		// Walks the sorted timestamps and keeps the lap of the last passing before the query, then
		// returns the next lap.
		int lapNum = 0;
		foreach (var item in _laps)
		{
			if (item.Key < timestamp)
			{
				lapNum = item.Value;
			}
			else
			{
				// Example: passings 100 lap 1 and 200 lap 2, query 150 gives 1 + 1 = 2; a query
				// before all passings gives 1.
				return lapNum + 1;
			}
		}
		return lapNum + 1;
	}
	#endregion Public methods
}
