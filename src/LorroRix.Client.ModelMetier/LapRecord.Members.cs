internal partial struct LapRecord
{
    public long CarId { get => pn; set => pn = value; }
    public string CarNumber { get => po; set => po = value; }
    public string CarColor { get => pp; set => pp = value; }
    public string DriverShortName { get => pq; set => pq = value; }
    /// <summary>Gap to the reference car, in milliseconds.</summary>
    public double CummulatedGap { get => pr; set => pr = value; }
    public int CarRank { get => ps; set => ps = value; }
    /// <summary>The car's moving-average lap time, in seconds (NaN while unknown).</summary>
    public double Deltalaptime { get => pt; set => pt = value; }
    /// <summary>Length of a lap of the circuit in seconds: the lap time above.</summary>
    public double Circuit => pt;
}
