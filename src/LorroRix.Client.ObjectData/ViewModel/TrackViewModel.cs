/*
 * Holds the display state of a track map view (visibility flags, colours, car lists, rotation, car
 * size) and turns the current Track's stored files into map geometry. The Track's KML and DIS
 * bytes are written to fixed files under the local app data folder and loaded into the two data
 * managers. The sector and speed map builders then read those managers, so LoadKmlData should run
 * before CreateSectorMapItems and CreateSpeedMapItems, and LoadDisData before CreateSpeedMapItems.
 * Most setters raise a change notification only when the value really changes.
 */
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Core;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using LorroRix.ObjectData.Helpers;

namespace LorroRix.Client.ObjectData.ViewModel;

public class TrackViewModel : Atom.Mvp.Wpf.ViewModelBase
{
    private bool _isLiveView;
    private bool _isEditView;
    private Track _track;
    private string _trackColor;
    private bool _showImageMap;
    private bool _showSpeedProfil;
    private DataManagerKml _dataManagerKml;
    private DataManagerDis _dataManagerDis;
    private bool _useEstimatedPos;
    private bool _useGps;
    private bool _showTrajectory;
    private bool _autoCenter;
    private double _rotationAngle;
    /// <summary>
    /// Default scale for car markers until a view sets CarSizeFactor.
    /// </summary>
    private double _carSizeFactor = 7;
    private List<MapCarViewModel> _carList;
    private List<string> _carsToFollow;
    private string _errorMessages;
    private bool _showWatchedOnly;
    private bool _enablePassAroundFilter;
    private bool _trafficModeEnabled;
    private bool _showGhosts;
    private string _centerOnCar;
    /// <summary>
    /// Starts visible; ShowTrack also reports true whenever the map permission is missing.
    /// </summary>
    private bool _showTrack = true;
    private int _carItemFontSize = 14;

    /// <summary>
    /// Creates empty managers and lists, so these members are non-null right after construction
    /// even if no managers are supplied.
    /// </summary>
    public TrackViewModel(bool isLiveView)
    {
        _isLiveView = isLiveView;
        _dataManagerKml = new DataManagerKml();
        _dataManagerDis = new DataManagerDis();
        _carList = new List<MapCarViewModel>();
        _carsToFollow = new List<string>();
    }

    /// <summary>
    /// Chains to the first constructor for the defaults, then replaces a default manager only when
    /// a non-null one is passed.
    /// </summary>
    public TrackViewModel(bool isLiveView, DataManagerKml kmlDataManager, DataManagerDis disDataManager) : this(isLiveView)
    {
        _isLiveView = isLiveView;
        if (kmlDataManager != null) _dataManagerKml = kmlDataManager;
        if (disDataManager != null) _dataManagerDis = disDataManager;
    }

    public DataManagerKml DataManagerKml
    {
        get { return _dataManagerKml; }
        set { _dataManagerKml = value; }
    }

    public DataManagerDis DataManagerDis
    {
        get { return _dataManagerDis; }
        set { _dataManagerDis = value; }
    }

    public Track Track
    {
        get => _track;
        set
        {
            if (_track != value)
            {
                _track = value;
                OnPropertyChanged();
            }
        }
    }

    public string TrackColor
    {
        get => _trackColor;
        set
        {
            if (_trackColor != value)
            {
                _trackColor = value;
                OnPropertyChanged();
            }
        }
    }

    public string PowerModeAttackColor { get => field; set { if (value != field) { field = value; OnPropertyChanged(); } } } = "#FF02A6D5";
    public string PowerModeFanboostColor { get => field; set { if (value != field) { field = value; OnPropertyChanged(); } } } = "#FF800080";
    /// <summary>
    /// Values below 10 are stored as 10; the change test compares the raw value, so setting 8 while
    /// 10 is stored still raises a notification with the value left at 10.
    /// </summary>
    public int CarItemFontSize { get => _carItemFontSize; set { if (_carItemFontSize != value) { _carItemFontSize = value < 10 ? 10 : value; OnPropertyChanged(); } } }
    public bool ShowImageMap
    {
        get { return _showImageMap; }
        // The only assignment to the field is false, so the getter returns false whatever was set,
        // and no notification is raised.
        set
        {
            // Le mode image Map n'est plus utilisable car les calculs se basent maintenant sur les données GPS
            _showImageMap = false;
        }
    }
    /// <summary>
    /// Without the TrackMap permission the getter returns true whatever was stored; the setter
    /// still records and notifies on the stored flag.
    /// </summary>
    public bool ShowTrack { get => _showTrack || !CanDisplayMap; set { if (_showTrack != value) { _showTrack = value; OnPropertyChanged(); } } }
    public bool ShowSpeedProfil
    {
        get { return _showSpeedProfil; }
        set
        {
            if (_showSpeedProfil != value)
            {
                _showSpeedProfil = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Builds a new list on each read, one entry per TrackSectionType with its flag set to true;
    /// changes made to a returned list are not kept.
    /// </summary>
    public List<Tuple<bool, string>> ListTypeSector
    {
        get
        {
            List<Tuple<bool, string>> res = new List<Tuple<bool, string>>();
            foreach (var item in EnumTools.EnumToList<TrackSectionType>())
            {
                res.Add(new Tuple<bool, string>(true, item.Text));
            }
            return res;
        }
    }


    public bool UseEstimatedPos
    {
        get { return _useEstimatedPos; }
        set
        {
            if (_useEstimatedPos != value)
            {
                _useEstimatedPos = value;
                OnPropertyChanged();
                // Enabling with a track whose default laptime is zero or negative leaves the mode
                // on but sets an error; with no Track, or when disabling, any earlier message is
                // cleared.
                if (_useEstimatedPos && Track != null && Track.TrackLaptime <= 0)
                {
                    ErrorMessages = "The track default laptime is missing. Edit the current event track in order to use the estimated position mode.";
                    return;
                }
                ErrorMessages = null;
            }

        }
    }

    public bool UseGps
    {
        get { return _useGps; }
        set
        {
            if (_useGps != value)
            {
                _useGps = value;
                OnPropertyChanged();
            }
        }
    }

    public bool IsLiveView
    {
        get { return _isLiveView; }
        set
        {
            if (_isLiveView != value)
            {
                _isLiveView = value;
                OnPropertyChanged();
            }
        }
    }

    public bool IsEditView
    {
        get { return _isEditView; }
        set
        {
            if (_isEditView != value)
            {
                _isEditView = value;
                OnPropertyChanged();
            }
        }
    }

    public bool ShowTrajectory
    {
        get => _showTrajectory;
        set
        {
            if (_showTrajectory != value)
            {
                _showTrajectory = value;
                OnPropertyChanged();
            }
        }
    }

    public bool AutoCenter
    {
        get => _autoCenter;
        set
        {
            if (_autoCenter != value)
            {
                _autoCenter = value;
                OnPropertyChanged();
            }
        }
    }

    public double RotationAngle
    {
        get => _rotationAngle;
        set
        {
            if (_rotationAngle != value)
            {
                _rotationAngle = value;
                OnPropertyChanged();
            }
        }
    }

    public double CarSizeFactor
    {
        get => _carSizeFactor;
        set
        {
            if (_carSizeFactor != value)
            {
                _carSizeFactor = value;
                OnPropertyChanged();
            }
        }
    }

    public List<MapCarViewModel> CarList
    {
        get => _carList;
        set
        {
            if (_carList != value)
            {
                _carList = value;
                OnPropertyChanged();
            }
        }
    }

    public List<string> CarsToFollow
    {
        get => _carsToFollow;
        set
        {
            if (_carsToFollow != value)
            {
                _carsToFollow = value;
                OnPropertyChanged();
            }
        }
    }

    public string ErrorMessages
    {
        get => _errorMessages;
        set
        {
            if (_errorMessages != value)
            {
                _errorMessages = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Read from the license singleton on each access, so it follows permission changes without a
    /// notification of its own.
    /// </summary>
    public bool CanDisplayMap => LicenseInformation.Instance.GetPermission(LorroRixPermissions.TrackMap);

    public bool ShowWatchedOnly
    {
        get => _showWatchedOnly;
        set
        {
            if (_showWatchedOnly != value)
            {
                _showWatchedOnly = value;
                OnPropertyChanged();
            }
        }
    }

    public bool EnablePassAroundFilter
    {
        get => _enablePassAroundFilter;
        set
        {
            if (_enablePassAroundFilter != value)
            {
                _enablePassAroundFilter = value;
                OnPropertyChanged();
            }
        }
    }

    public bool TrafficModeEnabled
    {
        get => _trafficModeEnabled;
        set
        {
            if (_trafficModeEnabled != value)
            {
                _trafficModeEnabled = value;
                OnPropertyChanged();
            }
        }
    }

    public bool ShowGhosts
    {
        get => _showGhosts;
        set
        {
            if (_showGhosts != value)
            {
                _showGhosts = value;
                OnPropertyChanged();
            }
        }
    }

    public string CenterOnCar
    {
        get => _centerOnCar;
        set
        {
            if (_centerOnCar != value)
            {
                _centerOnCar = value;
                OnPropertyChanged(nameof(CenterOnCar));
            }
        }
    }

    /// <summary>
    /// Charge les données de KML. Déclenché depuis la mise a jour de la source de données trac.kml
    /// </summary>
    public bool LoadKmlData()
    {

        // Returns false when there is no Track or no KML bytes. Any exception from deleting,
        // writing or loading the temp file is turned into false, and the previous file is deleted
        // first so stale data is not reloaded.
        if (_track?.KmlFile != null)
        {
            try
            {
                string fileName = PathTools.GetApplicationLocalAppDataPath(@"\TmpKmlFile.kml");
                if (File.Exists(fileName)) File.Delete(fileName);
                File.WriteAllBytes(fileName, _track.KmlFile);
                _dataManagerKml.LoadFromFile(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Méthode pour générer les composants en dur SectorMapItem (ajouter une bordure et des var de class pour changer les couleurs)
    /// </summary>
    public IEnumerable<MapSectorViewModel> CreateSectorMapItems(IEnumerable<TrackSection> sections)
    {
        var res = new List<MapSectorViewModel>();
        if (!sections.IsNullOrEmpty())
        {
            // Rescales section distances from the track's declared length to the length measured
            // in the KML; with KML length 5000 and track length 4000 the factor is 1.25, so a
            // section at 800 maps to 1000. If either length is not positive the distances are used
            // as they are.
            double factor = 1;
            if (_dataManagerKml.TrackLenght > 0 && _track.TrackLength > 0)
                factor = _dataManagerKml.TrackLenght / _track.TrackLength;
            var trackLength = _dataManagerKml.TrackLenght;
            foreach (TrackSection section in sections)
            {
                bool isAFinishLine = false;
                var start = section.TrackSectionStart * factor;
                var end = section.TrackSectionEnd * factor;
                // Pit lane sections may be stored end before start; they are swapped so the
                // coordinate query runs forwards.
                if (section.TrackSectionType is TrackSectionType.PitLane && end < start)
                {
                    // Switch values
                    var t = start;
                    start = end;
                    end = t;
                }
                // Wraps a start past the end of the lap back by one lap only; 5100 on a 5000 lap
                // becomes 100.
                if (start >= trackLength)
                    start -= trackLength;
                // Every non-pit section, and a pit lane with no end or zero length, is drawn as a
                // short 20-unit mark from its start and flagged for the coordinate query.
                if (section.TrackSectionType is not TrackSectionType.PitLane || end is 0 || start == end)
                {
                    end = start + 20;
                    isAFinishLine = true;
                }
                var realEnd = end;
                // A pit lane ending within 10 units of the lap end is snapped to it, and the query
                // end is pushed 1000 further so the lookup reaches the lap end; with a 5000 lap,
                // an end of 4995 becomes 5000 with a query end of 6000.
                if (section.TrackSectionType is TrackSectionType.PitLane && Math.Abs(end - trackLength) < 10)
                {
                    end = trackLength;
                    realEnd = end + 1000;
                }
                var coords = _dataManagerKml.GetCoordonneeGpsBetween(start, realEnd, isAFinishLine).ToList();
                // Sections for which the KML yields no coordinates are left out of the result.
                if (!coords.IsNullOrEmpty())
                {
                    // Le PitLane est découpé en section et les coordonnées s'arrête avant la fin, du coup on rajoute un point pour avoir la section jusqu'à la fin.
                    // Le PitLane est soit à la fin soit au début
                    if (section.TrackSectionType is TrackSectionType.PitLane && realEnd >= trackLength)
                        coords.AddRange([_dataManagerKml.GetCoordonneeGpsFromDistance(0)]);
                    // Only pit lanes keep an end distance; other sections get 0. A missing section
                    // colour falls back to black.
                    res.Add(new MapSectorViewModel()
                    {
                        CoordGps = coords,
                        SectorStartColor = string.IsNullOrEmpty(section.TrackSectionColor) ? "#000000" : section.TrackSectionColor,
                        SectorDistanceEnd = section.TrackSectionType == TrackSectionType.PitLane ? end : 0,
                        SectorDistanceStart = start,
                        SectorName = section.TrackSectionName,
                        SectorType = section.TrackSectionType,
                        IsVisible = true
                    });
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Charge les données de DIS. Déclenché depuis la mise a jour de la source de données trac.kml
    /// </summary>
    public bool LoadDisData()
    {
        // When the Track has no DIS bytes of its own, its default DIS content is used instead.
        var disData = _track?.DisFile;
        if (_track != null && disData is null)
            disData = _track.GetDefaultDisFile();
        if (disData != null)
        {
            try
            {
                // Same fixed temp-file pattern as the KML load: the old file is replaced, and any
                // failure returns false.
                string fileName = PathTools.GetApplicationLocalAppDataPath(@"\TmpDisFile.dis");
                if (File.Exists(fileName)) File.Delete(fileName);
                File.WriteAllBytes(fileName, disData);
                _dataManagerDis.LoadProfilVitesseFromFile(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Méthode pour générer les composants en dur SpeedMapItem
    /// </summary>
    public IEnumerable<MapSectorViewModel> CreateSpeedMapItems()
    {
        var res = new List<MapSectorViewModel>();
        var distances = _dataManagerDis.GetValue()?.Ditances; // Liste DistanceData
        if (!distances.IsNullOrEmpty())
        {
            // Each pair of consecutive samples becomes one two-point segment with a colour
            // gradient, so n samples give n-1 segments and a single sample gives none.
            var start = distances[0];
            var startCoord = _dataManagerKml.GetCoordonneeGpsFromDistance(start.DistanceReal);
            // Speed is scaled by 255 to an sRGB green byte with full alpha, then written as a hex
            // string.
            Color color = Color.FromArgb(255, 0, (byte)(start.Speed * 255), 0);
            string htmlColor1 = $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
            for (int i = 1; i < distances.Count; ++i)
            {
                var end = distances[i];
                var endCoord = _dataManagerKml.GetCoordonneeGpsFromDistance(end.DistanceReal);
                // A speed of 0.5 gives 127 (127.5 truncated), written as "#FF007F00".
                color = Color.FromArgb(255, 0, (byte)(end.Speed * 255), 0);
                string htmlColor2 = $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
                res.Add(new MapSectorViewModel()
                {
                    CoordGps = [startCoord, endCoord],
                    SectorStartColor = htmlColor1,
                    SectorEndColor = htmlColor2,
                    IsVisible = true
                });
                (start, startCoord, htmlColor1) = (end, endCoord, htmlColor2);
            }
        }
        return res;
    }


}
