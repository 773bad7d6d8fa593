/*
 * Whether a car is running, in the pits or retired.
 */
namespace LorroRix.StaticData
{
    public enum CarStatus
    {
        Running = 0,
        InPits = 1,
        Retired = 2,

    }
}
