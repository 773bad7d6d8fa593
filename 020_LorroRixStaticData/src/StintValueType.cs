using System.ComponentModel;

namespace LorroRix.StaticData
{
    public enum StintValueType
    {
        [Description("Average")]
        Average,
        [Description("Median")]
        Median,
        [Description("Min laptime")]
        MinLapTime,
        [Description("Max laptime")]
        MaxLapTime,
        [Description("Std deviation")]
        StandardDeviation,
        // Names the stint graph uses for the same values.
        LapMin = MinLapTime,
        LapMax = MaxLapTime,
        StdDev = StandardDeviation
    }
}
