/*
 * States of the log replayer: started, paused, stopped or playing.
 */
namespace LorroRix.StaticData
{
    public enum ReplayerLogsStatus
    {
        Started = 0,
        Paused = 1,
        Stopped = 2,
        Play = 3,

    }
}
