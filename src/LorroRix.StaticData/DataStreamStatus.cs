namespace LorroRix.StaticData
{
    /// <summary>
    /// Numbers follow the order in which a stream moves from one state to the next.
    /// </summary>
    public enum DataStreamStatus
    {
        Stopped = 0,
        Starting = 1,
        Started = 2,
        Stopping = 3,

    }
    /// <summary>
    /// Members have no explicit numbers, so inserting or reordering one shifts the number of every
    /// member after it.
    /// </summary>
    public enum AxisType
    {
        [System.ComponentModel.Description("Race time")] RaceTime,
        [System.ComponentModel.Description("Time of the day")] TimeOfTheDay,
        [System.ComponentModel.Description("Lap number")] LapNumber,
        [System.ComponentModel.Description("Sorted")] Sorted,
        [System.ComponentModel.Description("Raising average")] RaisingAverage,
        // Axes the graphs add: laps in percent or relative to the car's first lap, sectors, pit stop times.
        [System.ComponentModel.Description("Percent")] Percent,
        [System.ComponentModel.Description("Lap number relative")] LapNumberRelative,
        Sector,
        PitStopTime,
        StopTime,
    }
}
