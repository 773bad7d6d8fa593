/*
 * Declares the timing service: requests that load or store lap, intermediate, in/out and speed
 * times, queries by car, session and lap number that mostly take a race-time filter defaulting to
 * true, column headers for the loop, speed and extra-section grids, and retired-car state.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceTimes
{
    /// <summary>
    /// The single id is a session id when isSessionId is true, and another kind of id otherwise.
    /// </summary>
    void AskAllInterTimes(long id, bool isSessionId, bool synchrone = false);
    void AskAllLapTimes(long id, bool isSessionId, bool synchrone = false);
    void AskAllLapTimesByCarAndSession(long carId, long sessionId, bool synchrone = false);
    void AskDeleteInOutTimes(IEnumerable<long> ids);
    void AskSeSpeedAcs(IEnumerable<SpeedAc> speedAcs);
    void AskSetInOutTimes(IEnumerable<InOutTime> inouttimes);
    void AskSetInterTimes(IEnumerable<InterTime> interTimes);
    /// <summary>
    /// This is the only store request here that returns a value, an array of lap times; the flags
    /// mark retirement updates, laps added through an API and a synchronous send.
    /// </summary>
    LapTime[] AskSetLapTimes(IEnumerable<LapTime> lapTimes, bool isRetiredUpdate = false, bool isAddedByApi = false, bool synchrone = false);
    bool CarHasData(long carId);
    void ClearIsRetiredCarManager();
    /// <summary>
    /// The dispatcher defaults to default(Dispatcher), which is null for this reference type.
    /// </summary>
    LaptimeViewModel CreateLaptimeViewModel(Car car, Dispatcher dispatcher = default(Dispatcher));
    IList<LaptimeViewModel> DataLaps { get; }
    IEnumerable<InOutTime> GetAllInOutTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<InOutTime> GetAllInOutTimesBySession(long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<InterTime> GetAllInterAndLoopTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<InterTime> GetAllInterTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<InterTime> GetAllInterTimesBySession(long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<LapTime> GetAllLapTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<LapTime> GetAllLapTimesBySession(long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<InterTime> GetAllLoopTimesBySession(long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<InterTime> GetAllSpeedAccLoopTimesBySession(long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<SpeedAc> GetAllSpeedAcsByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<SpeedAc> GetAllSpeedAcsByCarSessionAndLapNumber(long carId, long sessionId, int lapNumber, bool useRaceTimeFilter = true);
    IEnumerable<SpeedAc> GetAllSpeedAcsBySession(long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<InterTime> GetAllXtraSectionTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true);
    IEnumerable<InterTime> GetAllXtraSectionTimesBySession(long sessionId, bool useRaceTimeFilter = true);
    /// <summary>
    /// Returns a nullable bool, so a caller must handle null as well as true and false.
    /// </summary>
    bool? GetCurrentLapIsUsedFlag(long carId);
    (LaptimeViewModel laptime, int lapNumber) GetCurrentLaptimeViewModelForCar(long carId);
    /// <summary>
    /// The result is keyed by an int for each lap; lapNum defaults to -1, and the flags keep only
    /// the first value or create defaults when nothing is found.
    /// </summary>
    Dictionary<int, InOutInfo> GetInOutInfosLapByLap(long carId, long sessionId, int lapNum = -1, bool useRaceTimeFilter = true, bool onlyFirstValue = false, bool createDefaultWhenEmpty = false);
    /// <summary>
    /// The return is nullable, because no intermediate time may match the car, session, lap and
    /// timing type.
    /// </summary>
    InterTime? GetInterTimeByCarSessionLapNumberAndType(long carId, long sessionId, int lapNumber, TimeType timeType);
    IEnumerable<InterTime> GetInterTimesByCarSessionLapNumber(long carId, long sessionId, int lapNumber, bool useRaceTimeFilter = true);
    LapTime GetLapTimeByCarSessionAndLapNumber(long carId, long sessionId, int lapNum);
    IEnumerable<LaptimeViewModel> GetLaptimeViewModelsForCar(long carId);
    int GetLastRealLapNumber(long carId, long sessionId, bool useRaceTimeFilter = true);
    string[] GetLoopColumnHeader();
    IEnumerable<InterTime> GetLoopTimesByCarSessionLapNumber(long carId, long sessionId, int lapNumber, bool useRaceTimeFilter = true);
    string[] GetSpeedColumnHeader();
    string[] GetXtraSectionColumnHeader();
    IEnumerable<InterTime> GetXtraSectionTimesByCarSessionLapNumber(long carId, long sessionId, int lapNumber, bool useRaceTimeFilter = true);
    IInterTimeManager InterMng { get; }
    /// <summary>
    /// Of the two IsCarRetired overloads, the per-session one returns an int and takes the
    /// race-time filter, while the car-only one returns a bool.
    /// </summary>
    int IsCarRetired(long carId, long sessionId, bool useRaceTimeFilter = true);
    bool IsCarRetired(long carId);
    bool IsInitializingData { get; }
    ILapTimeManager LapTimeMng { get; }
    /// <summary>
    /// SetCarRetired applies one flag to many cars, whereas SetIsRetiredCarManager records a lap
    /// number for a single car.
    /// </summary>
    void SetCarRetired(bool value, IEnumerable<long> carIds);
    void SetIsRetiredCarManager(long carId, int isRetiredLapNumber);
}
