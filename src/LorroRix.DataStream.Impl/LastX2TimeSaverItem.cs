using LorroRix.StaticData;


namespace LorroRix.DataStream.Impl;

/// <summary>
///  item for last timetype
/// </summary>
internal class LastX2TimeSaverItem
{
	#region Constructors
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="carId">The carid</param>
	/// <param name="passingTime">The timestamp</param>
	/// <param name="lapNumber">The lap number</param>
	/// <param name="timeType">Type of the time. Last passing</param>
	public LastX2TimeSaverItem(long carId, long passingTime, int lapNumber, TimeType timeType)
	{
		// Values are fixed; SetX2Time replaces the item instead of changing it.
		CarId = carId;
		PassingTime = passingTime;
		LapNumber = lapNumber;
		TimeType = timeType;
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
	/// Type of the time. Lap start/Sector1/Sector2/Lap end
	/// </summary>
	public TimeType TimeType { get; private set; }
	#endregion Public Properties

}
