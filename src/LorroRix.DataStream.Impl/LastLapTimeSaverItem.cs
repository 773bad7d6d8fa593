namespace LorroRix.DataStream.Impl;

/// <summary>
/// Item for last lap time.
/// </summary>
internal class LastLapTimeSaverItem
{
	#region Constructors
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="carId">The carid</param>
	/// <param name="passingTime">The passing time</param>
	/// <param name="lapNumber">The lap number</param>
	/// <param name="laptime">The laptime, in seconds</param>
	public LastLapTimeSaverItem(long carId, long passingTime, int lapNumber, double laptime)
	{
		// Values are fixed at construction; a new lap replaces the whole item.
		CarId = carId;
		PassingTime = passingTime;
		LapNumber = lapNumber;
		Laptime = laptime;
	}
	#endregion Constructors

	#region Public Properties
	/// <summary>
	/// The unique car id
	/// </summary>
	public long CarId { get; private set; }

	/// <summary>
	/// The timestamp of this laptime 
	/// </summary>
	public long PassingTime { get; private set; }
	/// <summary>
	/// The lap number
	/// </summary>
	public int LapNumber { get; private set; }

	/// <summary>
	/// The laptime in seconds
	/// </summary>
	public double Laptime { get; private set; }
	#endregion Public Properties
}
