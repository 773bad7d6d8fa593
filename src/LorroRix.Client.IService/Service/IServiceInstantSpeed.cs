/*
 * Declares instant speed computation over selected car-session-lap view models with a filter
 * level, algorithm, aggregation and reference car. It exposes results and selected cars as
 * observable collections, plus visibility and export.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceInstantSpeed
{
    bool CanComputeInstantSpeed(SelectedInstantSpeedCarViewModel carSessionLap);
    /// <summary>
    /// Returns nothing and reports a problem through the out errorMessage string, while
    /// ComputeInstantSpeed returns a dictionary keyed by string.
    /// </summary>
    void ComputeAllInstantSpeed(IEnumerable<SelectedInstantSpeedCarViewModel> carSessionLaps, int filterLevel, InstantSpeedAlgorithm algo, InstantSpeedAggregation avgGrpCriteria, SelectedInstantSpeedCarViewModel selectedRefCar, bool recomputeAll, out string errorMessage, bool isCorrected = false);
    Dictionary<string, InstantSpeedItem> ComputeInstantSpeed(IEnumerable<SelectedInstantSpeedCarViewModel> carSessionLaps, int filterLevel, InstantSpeedAlgorithm algo, InstantSpeedAggregation avgGrpCriteria, SelectedInstantSpeedCarViewModel selectedRefCar, bool isCorrected, bool calcPowerMode, bool clearCache);
    void ExportSpeeds(IEnumerable<InstantSpeedValue> data, string fileName);
    ObservableCollection<InstantSpeedItem> InstantSpeeds { get; }
    ObservableCollection<SelectedInstantSpeedCarViewModel> SelectedInstantSpeedCars { get; }
    void SetVisibleInstantSpeed(List<string> visible);
}
