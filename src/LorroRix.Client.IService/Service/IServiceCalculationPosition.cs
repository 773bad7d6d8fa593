/*
 * Declares car position lookups: a live or race-time GPS coordinate, both nullable, and a double
 * position with a limit flag. It also exposes the current track, DataManagerDis and
 * DataManagerKml.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceCalculationPosition
{
    Track CurrentTrack { get; }
    DataManagerDis DataManagerDis { get; }
    DataManagerKml DataManagerKml { get; }
    CoordonneeGps? GetCarGpsLivePositionAt(long carId);
    CoordonneeGps? GetCarGpsPositionAt(long carId, double raceTime);
    double GetCarPositionAt(long carId, double raceTime, bool limitPosition);
}
