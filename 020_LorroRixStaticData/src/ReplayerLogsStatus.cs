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
        Stoped = Stopped,
        // Names the client uses for the same states and commands.
        Idle = Started, Loaded = Started, Started_ConvertPassingToCurrentTimeOfTheDay = Started,
        Pause = Paused, Closing = Paused, Stoped_PauseItAtAnyTime = Paused,
        Stop = Stopped, None = Stopped, NotLoaded = Stopped,
        Restarted = Play, Running = Play
    }
}
