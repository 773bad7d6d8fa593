namespace LorroRix.StaticData
{
    /// <summary>
    /// Explicit numbers keep any stored or transmitted values stable if members are reordered.
    /// </summary>
    public enum CarStatus
    {
        Running = 0,
        InPits = 1,
        Retired = 2,

        // Names the times and views use for the same states.
        Out = Running, Run = Running, InRace = Running, NORMAL = Running, Stop = Running,
        IN = InPits, OUT = InPits, Track = InPits,
        OutAtEnd = Retired, MANUAL_FINISH_WAITING = Retired
    }
}
