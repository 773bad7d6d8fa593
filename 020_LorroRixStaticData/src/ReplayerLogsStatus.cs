namespace LorroRix.StaticData
{
    /// <summary>
    /// The numbers do not follow any order of playback.
    /// </summary>
    public enum ReplayerLogsStatus
    {
        Started = 0,
        Paused = 1,
        Stopped = 2,
        Play = 3,

        // Names the replayers use for the same states.
        RUNNING = Started,
        RUNNING_PAUSED = Paused,
        STOPPED = Stopped,
        Stoped = Stopped
    }
}
