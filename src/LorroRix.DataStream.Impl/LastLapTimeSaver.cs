using System.Collections.Concurrent;


namespace LorroRix.DataStream.Impl;

/// <summary>
/// Saves the lastLaptime by timestamp one car
/// </summary>
internal class LastLapTimeSaver
{
	#region Private fields

	/// <summary>
	/// This dictionary holds the carId specific lastlap items
	/// </summary>
	private ConcurrentDictionary<long, LastLapTimeSaverItem> _lastLaptimes;
	#endregion Private fields

	#region Constructors
	/// <summary>
	/// Constructor
	/// </summary>
	public LastLapTimeSaver()
	{
		_lastLaptimes = new ConcurrentDictionary<long, LastLapTimeSaverItem>();
	}
	#endregion Constructors

	#region Public methods
	/// <summary>
	/// Sets the last Lap for the car.
	/// </summary>
	/// <param name="carId">the car Id.</param>
	/// <param name="passingTime">The timestamp for this lap.</param>
	/// <param name="lapNumber">The lap number.</param>
	/// <param name="laptime">The lap time in seconds.</param>
	public void SetLastLap(long carId, long passingTime, int lapNumber, double laptime)
	{
		LastLapTimeSaverItem item = new LastLapTimeSaverItem(
			carId,
			passingTime,
			lapNumber,
			laptime);

		// A concurrent writer changing the value between these calls makes TryUpdate fail and the
		// new lap is dropped.
		if (_lastLaptimes.TryGetValue(carId, out LastLapTimeSaverItem lv))
		{
			_lastLaptimes.TryUpdate(carId, item, lv);
		}
		else
		{
			_lastLaptimes.TryAdd(carId, item);
		}
	}

	/// <summary>
	/// Gets the last laptimes for the specified carId to the timestamp.
	/// </summary>
	/// <returns>The last laptime.</returns>
	/// <param name="carId">Car identifier.</param>
	/// <param name="passingTime">The passingtime for this lap.</param>
	public double GetLastLaptime(long carId, long passingTime)
	{
		// A stored lap newer than the requested passing time is treated as unknown and 0 is
		// returned.
		if (_lastLaptimes.TryGetValue(carId, out LastLapTimeSaverItem value) && value.PassingTime <= passingTime)
		{
			return value.Laptime;
		}
		else
		{
			return 0;
		}
	}
	/// <summary>
	/// Gets the last lap passing time.
	/// </summary>
	/// <returns>The last lap passing time.</returns>
	/// <param name="carId">Car identifier.</param>
	/// <param name="passingTime">Passing time.</param>
	public long GetLastLapPassingTime(long carId, long passingTime)
	{
		// Returns 0, not -1, when no earlier lap exists, unlike LapNumberFinder.
		if (_lastLaptimes.TryGetValue(carId, out LastLapTimeSaverItem value) && value.PassingTime <= passingTime)
		{
			return value.PassingTime;
		}
		else
		{
			return 0;
		}
	}
	#endregion Public methods

}
