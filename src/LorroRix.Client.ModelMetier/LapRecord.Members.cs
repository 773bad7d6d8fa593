internal partial struct LapRecord
{
    public long CarId { get => carId; set => carId = value; }
    public string CarNumber { get => carNumber; set => carNumber = value; }
    public string CarColor { get => carColor; set => carColor = value; }
    public string DriverShortName { get => driverShortName; set => driverShortName = value; }
    /// <summary>Gap to the reference car, in milliseconds.</summary>
    public double CummulatedGap { get => cummulatedGap; set => cummulatedGap = value; }
    public int CarRank { get => carRank; set => carRank = value; }
    /// <summary>The car's moving-average lap time, in seconds (NaN while unknown).</summary>
    public double Deltalaptime { get => deltaLaptime; set => deltaLaptime = value; }
    /// <summary>Length of a lap of the circuit in seconds: the lap time above.</summary>
    public double Circuit => deltaLaptime;
}
