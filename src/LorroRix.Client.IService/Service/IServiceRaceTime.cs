/*
 * Declares the race clock with initialize, start and stop, plus the current race time filter. It
 * also converts a race time to a long passing time, and filters time objects into T.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceRaceTime
{
    long ConvertRaceTimeToPassingTime(long sessionId, double racetime);
    double CurrentRaceTimeFilter { get; }
    IEnumerable<T> FilterByRaceTime<T>(IEnumerable<ITimeObject> objects, Func<ITimeObject, bool> filterPredicate = null, int adjustedValue = 1) where T : class, new();
    T FilterByRaceTime<T>(ITimeObject obj, int adjustedValue = 1) where T : class, new();
    void InitializeRaceTime();
    RaceTimeViewModel RaceTimeViewModel { get; }
    void StartClock();
    void StopClock();
}
