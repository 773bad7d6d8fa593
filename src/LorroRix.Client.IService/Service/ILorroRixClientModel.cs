/*
 * Declares the client model as one access point. It exposes data managers for cars, drivers, laps,
 * sessions, custom fields, custom values and calculation results, and the services, all as
 * get-only properties. It adds the instance Guid, the current user level and a message send.
 */
namespace LorroRix.Client.IService.Service;

public interface ILorroRixClientModel
{
    ICalculationResultManager CalculByCarResultManager { get; }
    ICalculationOverallResultManager<CalculationResult> CalculationOverallResultManager { get; }
    ICarManager CarManager { get; }
    MvpUserLevel CurrentUserLevelPriority { get; }
    ICustomFieldManager CustomFieldManager { get; }
    ICustomValueManager CustomValueManager { get; }
    IDriverManager DrvManager { get; }
    Guid InstanceID { get; }
    ILapTimeManager LapTimeManager { get; }
    /// <summary>
    /// Sends a message identified by a name string; args defaults to null, so a name can be sent
    /// with no payload.
    /// </summary>
    void SendMvpMsg(string message, object args = null);
    ISessionManager SessionManager { get; }
    IServiceCalculation SrvCalcul { get; }
    IServiceCarDriver SrvCarDriver { get; }
    IServiceContextSelector SrvContextSelector { get; }
    IServiceCustomFieldValue SrvCustomFieldValue { get; }
    IServiceCustomView SrvCustomView { get; }
    IServiceEventSession SrvEventSession { get; }
    IServiceGps SrvGps { get; }
    IServiceInstantSpeed SrvInstantSpeed { get; }
    IServiceRaceItem SrvRaceItem { get; }
    IServiceRaceParameters SrvRaceParameters { get; }
    IServiceRaceTime SrvRaceTime { get; }
    IServiceTimes SrvTimes { get; }
    IServiceTrack SrvTrack { get; }
    IServiceWebApi SrvWebApi { get; }
}
