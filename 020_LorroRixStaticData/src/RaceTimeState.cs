namespace LorroRix.StaticData
{
    /// <summary>
    /// Paused is 0 and is also the default.
    /// </summary>
    public enum RaceTimeState
    {
        Paused = 0,
        Started = 1,
        // Names the clock and views use for the same states.
        Stopped = Paused, Stop = Paused, Undefined = Paused, WaitingForLight = Paused,
        Running = Started, Play = Started, Race = Started, Live = Started, LOAD = Started
    }
}
