/*
 * Stores display options for a track view: map and track visibility, rotation, car size, followed
 * and centered cars, and several filters. Most properties wrap a private backing field, while
 * TrafficModeEnabled is an auto-property. Clone copies every one of them into a new instance, so
 * the copy can be changed without touching the source, and any new field must be added there too.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData;

public class TrackPersistenceData : AtomPersistenceData
{
    private bool _showImageMap;
    /// <summary>
    /// Starts true, so a new instance shows the track unless a stored value sets it to false.
    /// </summary>
    private bool _showTrack = true;
    private bool _useEstimatedPos;
    private bool _useGps;
    private double _rotationAngle;
    /// <summary>
    /// Starts at 7 rather than 0, so a fresh instance already has a nonzero car size factor.
    /// </summary>
    private double _carSizeFactor = 7;
    private string[] _carsToFollow;
    private bool _showWatchedOnly;
    private bool _enablePassAroundFilter;
    private bool _showGhosts;
    private string _centerOnCar;

    public TrackPersistenceData()
    {
    }

    public bool ShowImageMap
    {
        get { return _showImageMap; }
        set { _showImageMap = value; }
    }

    public bool ShowTrack
    {
        get { return _showTrack; }
        set { _showTrack = value; }
    }

    public bool UseGps
    {
        get { return _useGps; }
        set { _useGps = value; }
    }

    public bool UseEstimatedPos
    {
        get { return _useEstimatedPos; }
        set { _useEstimatedPos = value; }
    }

    public double RotationAngle
    {
        get { return _rotationAngle; }
        set { _rotationAngle = value; }
    }

    public double CarSizeFactor
    {
        get { return _carSizeFactor; }
        set { _carSizeFactor = value; }
    }

    public string[] CarsToFollow
    {
        get { return _carsToFollow; }
        set { _carsToFollow = value; }
    }

    public bool ShowWatchedOnly
    {
        get { return _showWatchedOnly; }
        set { _showWatchedOnly = value; }
    }

    public bool EnablePassAroundFilter
    {
        get { return _enablePassAroundFilter; }
        set { _enablePassAroundFilter = value; }
    }

    public bool TrafficModeEnabled { get; set; }

    public bool ShowGhosts
    {
        get { return _showGhosts; }
        set { _showGhosts = value; }
    }

    public string CenterOnCar
    {
        get { return _centerOnCar; }
        set { _centerOnCar = value; }
    }

    #region AtomPersistenceData Members

    /// <summary>
    /// The followed-cars array is cloned into a new array, so adding or replacing entries in one
    /// instance does not reach the other. A null array stays null through the ?. operator, and the
    /// string elements themselves are shared.
    /// </summary>
    public override object Clone()
    {
        return new TrackPersistenceData()
        {
            _showImageMap = _showImageMap,
            _showTrack = _showTrack,
            _useEstimatedPos = _useEstimatedPos,
            _useGps = _useGps,
            _rotationAngle = _rotationAngle,
            _carSizeFactor = _carSizeFactor,
            _carsToFollow = _carsToFollow?.Clone() as string[],
            _showWatchedOnly = _showWatchedOnly,
            _enablePassAroundFilter = _enablePassAroundFilter,
            TrafficModeEnabled = TrafficModeEnabled,
            _showGhosts = _showGhosts,
            _centerOnCar = _centerOnCar,
        };
    }

    #endregion
}
