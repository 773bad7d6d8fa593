/*
 * Declares LapExtrapolatedCollection storage keyed by long, set and read per car as lists of
 * LapExtrapolated, with a single-lap lookup by car, session and lap number.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ILapExtrapolatedManager : IReadOnlyDataManager<long, LapExtrapolatedCollection>
{
    void DeleteExtrapolatedLaps(long id);
    IEnumerable<long> GetAllExtrapolatedCars();
    IList<LapExtrapolated> GetExtrapolatedLaps(long carId);
    LapExtrapolated GetExtrapolatedLapsByLapNumber(long carId, long sessionId, int lapNumber);
    void SetExtrapolatedLaps(long carId, IEnumerable<LapExtrapolated> laps);
}
