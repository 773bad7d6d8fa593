/*
 * Holds the state shown by the main client window: the current event and session, data-stream and
 * video-stream status, GPS options, ribbon and menu state, and the car lists. Each settable
 * property stores its value in a backing field and raises a change notification only when the
 * value actually changes, so assigning the same value again is silent. Some read-only properties
 * are derived from other fields, and the setters they depend on raise their names as well.
 * Changing the data-stream status refreshes the command label and the busy flag. Changing the
 * event id refreshes both car lists, which are fetched on demand through the two delegates passed
 * to the constructor.
 */
using System;
using System.Collections.Generic;
using Atom.Mvp.Wpf;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        long _currentEventId;
        long _currentSessionId;
        string _currentSessionFullName;
        DataStreamStatus _currentDataStreamStatus;
        string _currentDataStreamSessionName;
        bool _isApplicationMenuOpen;
        string _webApiUrl;
        bool _isVideoStreamServiceAvailable;
        VideoStreamStatus _currentVideoStreamStatus;
        int _currentVideoStreamRecordingCount;
        string _currentVideoStreamDriveInfo;
        string _currentMediaProgress;
        ItemType _raceStatus;
        bool _isRibbonToolbarMinimized;
        /// <summary>
        /// Lookups keyed by event id, supplied by the constructor and invoked on every read of
        /// CarList and CarWithGhostList; either may be null, in which case the matching list is
        /// empty.
        /// </summary>
        Func<long, List<string>> _getCarList;
        Func<long, List<string>> _getCarWithGhostList;
        List<string> _ghostCars;
        bool _isGpsEnabled;
        bool _isGpsOptionActivate;

        public MainViewModel(Func<long, List<string>> getCarList, Func<long, List<string>> getCarWithGhostList)
        {
            _getCarList = getCarList;
            _getCarWithGhostList = getCarWithGhostList;
            // Starts as an empty list rather than null, so GhostCars can be read before anything
            // assigns it.
            _ghostCars = new List<string>();
        }

        public long CurrentEventId
        {
            get { return _currentEventId; }
            set
            {
                // Every setter in this class follows this guard: an equal value is ignored and no
                // notification fires.
                if (_currentEventId != value)
                {
                    _currentEventId = value;
                    OnPropertyChanged("CurrentEventId");
                    // CarList and CarWithGhostList are computed from the event id, so their names
                    // are raised here to make bindings call the lookups again with the new id.
                    OnPropertyChanged("CarList");
                    OnPropertyChanged("CarWithGhostList");
                }
            }
        }

        public long CurrentSessionId
        {
            get { return _currentSessionId; }
            set
            {
                if (_currentSessionId != value)
                {
                    _currentSessionId = value;
                    OnPropertyChanged("CurrentSessionId");
                }
            }
        }

        public string CurrentSessionFullName
        {
            // Appends one space to the stored name while the setter compares the raw field; a
            // stored "Qualifying" reads back as "Qualifying ", and a null field reads back as a
            // single space.
            get { return _currentSessionFullName + ' '; }
            set
            {
                if (_currentSessionFullName != value)
                {
                    _currentSessionFullName = value;
                    OnPropertyChanged("CurrentSessionFullName");
                }
            }
        }

        public DataStreamStatus CurrentDataStreamStatus
        {
            get { return _currentDataStreamStatus; }
            set
            {
                if (_currentDataStreamStatus != value)
                {
                    _currentDataStreamStatus = value;
                    OnPropertyChanged("CurrentDataStreamStatus");
                    // The command label and busy indicator are derived from this status and have
                    // no setters, so their notifications are raised here.
                    OnPropertyChanged("DataStreamCmdLabel");
                    OnPropertyChanged("DataStreamBusyIndicator");
                }
            }
        }


        public string CurrentDataStreamSessionName
        {
            // Same trailing space as CurrentSessionFullName: a null field reads back as " ".
            get { return _currentDataStreamSessionName + ' '; }
            set
            {
                if (_currentDataStreamSessionName != value)
                {
                    _currentDataStreamSessionName = value;
                    OnPropertyChanged("CurrentDataStreamSessionName");
                }
            }
        }

        public bool IsGpsEnabled
        {
            get { return _isGpsEnabled; }
            set
            {
                if (_isGpsEnabled != value)
                {
                    _isGpsEnabled = value;
                    OnPropertyChanged("IsGpsEnabled");
                }
            }
        }

        public bool IsGpsOptionActivate
        {
            get { return _isGpsOptionActivate; }
            set
            {
                if (_isGpsOptionActivate != value)
                {
                    _isGpsOptionActivate = value;
                    OnPropertyChanged("IsGpsOptionActivate");
                }
            }
        }


        public bool DataStreamBusyIndicator
        {
            get
            {
                // True only in the transitional Starting and Stopping states; Stopped and Started
                // both give false.
                return (_currentDataStreamStatus == DataStreamStatus.Starting) || (_currentDataStreamStatus == DataStreamStatus.Stopping);
            }
        }


        public string DataStreamCmdLabel
        {
            get
            {
                // Maps each stream status to the text of the start/stop command; while Starting
                // the label spans two lines via Environment.NewLine, and any value outside the
                // four handled ones yields "Invalid".
                switch (_currentDataStreamStatus)
                {
                    case DataStreamStatus.Stopped:
                        return "Start";
                    case DataStreamStatus.Starting:
                        return "Starting" + Environment.NewLine + "Click to cancel";
                    case DataStreamStatus.Started:
                        return "Stop";
                    case DataStreamStatus.Stopping:
                        return "Stopping";
                    default:
                        return "Invalid";
                }
            }
        }

        public bool IsApplicationMenuOpen
        {
            get { return _isApplicationMenuOpen; }
            set
            {
                if (_isApplicationMenuOpen != value)
                {
                    _isApplicationMenuOpen = value;
                    OnPropertyChanged("IsApplicationMenuOpen");
                }
            }
        }

        public string WebApiUrl
        {
            get { return _webApiUrl; }
            set
            {
                if (_webApiUrl != value)
                {
                    _webApiUrl = value;
                    OnPropertyChanged("WebApiUrl");
                }
            }
        }

        public bool IsVideoStreamServiceAvailable
        {
            get { return _isVideoStreamServiceAvailable; }
            set
            {
                if (_isVideoStreamServiceAvailable != value)
                {
                    _isVideoStreamServiceAvailable = value;
                    OnPropertyChanged("IsVideoStreamServiceAvailable");
                }
            }
        }

        public VideoStreamStatus CurrentVideoStreamStatus
        {
            get { return _currentVideoStreamStatus; }
            set
            {
                if (_currentVideoStreamStatus != value)
                {
                    _currentVideoStreamStatus = value;
                    OnPropertyChanged("CurrentVideoStreamStatus");
                }
            }
        }

        public int CurrentVideoStreamRecordingCount
        {
            get { return _currentVideoStreamRecordingCount; }
            set
            {
                if (_currentVideoStreamRecordingCount != value)
                {
                    _currentVideoStreamRecordingCount = value;
                    OnPropertyChanged("CurrentVideoStreamRecordingCount");
                }
            }
        }

        public string CurrentVideoStreamDriveInfo
        {
            get { return _currentVideoStreamDriveInfo; }
            set
            {
                if (_currentVideoStreamDriveInfo != value)
                {
                    _currentVideoStreamDriveInfo = value;
                    OnPropertyChanged("CurrentVideoStreamDriveInfo");
                }
            }
        }

        public string CurrentMediaProgress
        {
            get { return _currentMediaProgress; }
            set
            {
                if (_currentMediaProgress != value)
                {
                    _currentMediaProgress = value;
                    OnPropertyChanged("CurrentMediaProgress");
                }
            }
        }

        public ItemType RaceStatus
        {
            get { return _raceStatus; }
            set
            {
                if (_raceStatus != value)
                {
                    _raceStatus = value;
                    OnPropertyChanged("RaceStatus");
                }
            }
        }

        public bool IsRibbonToolbarMinimized
        {
            get { return _isRibbonToolbarMinimized; }
            set
            {
                if (_isRibbonToolbarMinimized != value)
                {
                    _isRibbonToolbarMinimized = value;
                    OnPropertyChanged("IsRibbonToolbarMinimized");
                }
            }
        }

        /// <summary>
        /// Not cached: each read calls the lookup with the current event id and returns its list,
        /// or a fresh empty list when the delegate or its result is null.
        /// </summary>
        public List<string> CarList
        {
            get
            {
                if (_getCarList != null)
                {
                    // Appel synchrone pour pouvoir utiliser directement la liste
                    // mais elle peut être null
                    return _getCarList(_currentEventId) ?? new List<string>();
                }

                return new List<string>();
            }
        }

        /// <summary>
        /// Same rules as CarList, using the lookup that includes ghost cars.
        /// </summary>
        public List<string> CarWithGhostList
        {
            get
            {
                if (_getCarWithGhostList != null)
                {
                    // Appel synchrone pour pouvoir utiliser directement la liste
                    // mais elle peut être null
                    return _getCarWithGhostList(_currentEventId) ?? new List<string>();
                }

                return new List<string>();
            }
        }

        public List<string> GhostCars
        {
            get { return _ghostCars; }
            set
            {
                // Compared by reference, so assigning a different list with the same contents
                // still notifies, while adding to or removing from the current list in place
                // raises nothing.
                if (!ReferenceEquals(_ghostCars, value))
                {
                    _ghostCars = value;
                    OnPropertyChanged("GhostCars");
                }
            }
        }
    }
}
