/*
 * Wraps one video or media stream for display: the stream's identity, the car it belongs to with
 * its colors, and the latest recording and audio-analysis status. The constructors copy the stream
 * and car, parse the car color with fallbacks and can apply a status snapshot. SetStatusInfos can
 * be called again later to refresh that status. Status values go through the property setters, so
 * each changed field raises its own notification, and the log text is parsed to derive an error
 * count and the last message.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.StaticData;
using LorroRix.ObjectData;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public class MediaViewModel : ViewModelBase
    {
        Guid _mediaId;
        string _mediaName;
        MediaStreamType _mediaType;
        long _carId;
        string _carNumber;
        Color _color;
        Color _foreColor;
        VideoStreamStatus? _mediaStatus;
        int? _nbSequences;
        int? _nbFiles;
        int? _nbErrors;
        string _mediaLogs;
        string _lastMessage;
        AudioAnalysisStatus? _audioAnalysisStatus;
        int? _detectedSeconds;
        int? _transcribedSeconds;

        public MediaViewModel()
        {
        }

        public MediaViewModel(VideoStream media, Car car, string carColor)
            : this()
        {
            // With a null media nothing is copied, not even the car; the four-argument constructor
            // still applies its status afterwards.
            if (media == null)
            {
                return;
            }

            _mediaId = media.VideoStreamId;
            _mediaName = media.VideoStreamName;
            _mediaType = media.StreamType;
            
            // Without a car, CarId stays 0, IsCar is false and both colors keep their all-zero
            // defaults.
            if (car != null)
            {
                _carId = car.Id;
                _carNumber = car.CarNumber;
                try
                {
                    // A null color string falls back to "#428AFF"; an unparseable one gives the
                    // all-zero default Color, which the transparency check below then replaces.
                    _color = (Color)ColorConverter.ConvertFromString(carColor ?? "#428AFF");
                }
                catch (Exception)
                {
                    _color = new Color();
                }
                // Force a default color if the parsed color is transparent
                if (_color.A == 0)
                {
                    // Opaque 66,138,255 is the same color as "#428AFF", so a missing, invalid or
                    // fully transparent color all end up as this one color.
                    _color = Color.FromArgb(255, 66, 138, 255);
                }
                try
                {
                    _foreColor = CarColorHelper.GetForeColor(_color);
                }
                catch (Exception)
                {
                    _foreColor = new Color();
                }
            }
        }

        public MediaViewModel(VideoStream media, Car car, string carColor,
            VideoStreamStatusInfo infos)
            : this(media, car, carColor)
        {
            // Runs after the chained constructors, so the status is applied even when media was
            // null.
            SetStatusInfos(infos);
        }

        [Browsable(false)]
        public Guid MediaId
        {
            get { return _mediaId; }
            set
            {
                if (_mediaId != value)
                {
                    _mediaId = value;
                    OnPropertyChanged("MediaId");
                }
            }
        }

        public string MediaName
        {
            get { return _mediaName; }
            // Unlike the other setters, MediaName and MediaType notify on every assignment, even
            // when the value is unchanged.
            set { _mediaName = value;OnPropertyChanged("MediaName"); }
        }

        public MediaStreamType MediaType
        {
            get { return _mediaType; }
            set { _mediaType = value; OnPropertyChanged("MediaType"); }
        }

        [Browsable(false)]
        public long CarId
        {
            get { return _carId; }
            set
            {
                if (_carId != value)
                {
                    _carId = value;
                    OnPropertyChanged("CarId");
                }
            }
        }

        public string CarNumber
        {
            get { return this._carNumber; }
            set
            {
                if (this._carNumber != value)
                {
                    this._carNumber = value;
                    OnPropertyChanged("CarNumber");
                }
            }
        }

        public Color Color
        {
            get
            {
                return this._color;
            }
            set
            {
                if (this._color != value)
                {
                    this._color = value;
                    // ForeColor is set through its own setter, so it is notified before Color; an
                    // exception from the helper is not caught here.
                    this.ForeColor = CarColorHelper.GetForeColor(value);
                    OnPropertyChanged("Color");
                }
            }
        }

        public Color ForeColor
        {
            get
            {
                return this._foreColor;
            }
            set
            {
                if (this._foreColor != value)
                {
                    this._foreColor = value;
                    OnPropertyChanged("ForeColor");
                }
            }
        }


        public bool IsCar
        {
            // Derived from CarId with no notification of its own, so a binding picks up a CarId
            // change here only when it re-reads IsCar.
            get { return _carId > 0; }
        }

        public VideoStreamStatus? MediaStatus
        {
            get { return _mediaStatus; }
            set
            {
                if (_mediaStatus != value)
                {
                    _mediaStatus = value;
                    OnPropertyChanged("MediaStatus");
                }
            }
        }

        public int? NbSequences
        {
            get { return _nbSequences; }
            set
            {
                if (_nbSequences != value)
                {
                    _nbSequences = value;
                    OnPropertyChanged("NbSequences");
                }
            }
        }

        public int? NbFiles
        {
            get { return _nbFiles; }
            set
            {
                if (_nbFiles != value)
                {
                    _nbFiles = value;
                    OnPropertyChanged("NbFiles");
                }
            }
        }

        public int? NbErrors
        {
            get { return _nbErrors; }
            set
            {
                if (_nbErrors != value)
                {
                    _nbErrors = value;
                    OnPropertyChanged("NbErrors");
                }
            }
        }

        [Browsable(false)]
        public string MediaLogs
        {
            get { return _mediaLogs; }
            set
            {
                if (_mediaLogs != value)
                {
                    _mediaLogs = value;
                    OnPropertyChanged("MediaLogs");
                }
            }
        }

        public string LastMessage
        {
            get { return _lastMessage; }
            set
            {
                if (_lastMessage != value)
                {
                    _lastMessage = value;
                    OnPropertyChanged("LastMessage");
                }
            }
        }

        public AudioAnalysisStatus? AudioAnalysisStatus
        {
            get { return _audioAnalysisStatus; }
            set
            {
                if (_audioAnalysisStatus != value)
                {
                    _audioAnalysisStatus = value;
                    OnPropertyChanged("AudioAnalysisStatus");
                }
            }
        }

        public int? DetectedSeconds
        {
            get { return _detectedSeconds; }
            set
            {
                if (_detectedSeconds != value)
                {
                    _detectedSeconds = value;
                    OnPropertyChanged("DetectedSeconds");
                }
            }
        }

        public int? TranscribedSeconds
        {
            get { return _transcribedSeconds; }
            set
            {
                if (_transcribedSeconds != value)
                {
                    _transcribedSeconds = value;
                    OnPropertyChanged("TranscribedSeconds");
                }
            }
        }


        public void SetStatusInfos(VideoStreamStatusInfo info)
        {
            // A null snapshot is ignored and the previous status values stay in place.
            if (info != null)
            {
                MediaStatus = info.Status;
                NbSequences = info.NbSequences;
                NbFiles = info.NbFiles;
                MediaLogs = info.Logs;

                if (!info.Logs.IsNullOrEmpty())
                {
                    // Lines are split on Environment.NewLine with empty ones dropped, and every
                    // line not starting with "I\t" counts as an error; for the two lines
                    // "I\tstarted" and "E\tdisk full", NbErrors is 1 and LastMessage becomes "disk
                    // full", the text after the last tab.
                    var logLines = info.Logs.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    NbErrors = logLines.Count(x => !x.StartsWith("I\t"));

                    var lastLine = logLines.LastOrDefault();

                    // The last line is null only when every line was empty, such as logs made only
                    // of line breaks, which leaves LastMessage null; a last line with no tab is
                    // kept whole.
                    if (lastLine != null)
                    {
                        var lastTabIndex = lastLine.LastIndexOf('\t');
                        if (lastTabIndex >= 0)
                        {
                            lastLine = lastLine.Substring(lastTabIndex + 1);
                        }
                    }

                    LastMessage = lastLine;
                }
                else
                {
                    // Empty logs reset the error count to 0 and clear the last message.
                    NbErrors = 0;
                    LastMessage = null;
                }

                AudioAnalysisStatus = info.AudioAnalysisStatus;
                DetectedSeconds = info.DetectedSeconds;
                TranscribedSeconds = info.TranscribedSeconds;
            }
        }
    }
}
