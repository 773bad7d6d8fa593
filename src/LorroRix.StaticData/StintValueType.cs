/*
 * Stint statistic choices, each captioned by its Description text.
 */
using System.ComponentModel;

namespace LorroRix.StaticData
{
    /// <summary>
    /// Implicit numbers 0 to 4 follow member order.
    /// </summary>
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
    }
}
