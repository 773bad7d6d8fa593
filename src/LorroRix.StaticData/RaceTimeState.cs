/*
 * Whether race time is running or paused. Paused is 0.
 */
namespace LorroRix.StaticData
{
    public enum RaceTimeState
    {
        Paused = 0,
        Started = 1,
    }
}
