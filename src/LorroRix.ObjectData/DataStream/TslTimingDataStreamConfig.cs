/*
 * Holds the settings for the TSL timing stream: a service URL, an optional race code, a retry
 * count, a log path and a session id. Each setter throws when the inherited _isReadOnly flag is
 * set, and otherwise stores the value and passes the property name to OnPropertyChanged. The
 * [DataMember] fields are read and written directly by the serializer and by Clone, and
 * OnDeserializing sets the base flag that is not serialized.
 */
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.StaticData;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.DataStream
{
    [Serializable]
    [DataContract]
    public class TslTimingDataStreamConfig : ReadOnlyViewModelBase, IDataStreamConfig
    {
        [DataMember(Order = 1)]
        private long _sessionId;

        [DataMember(Order = 2)]
        private string _logPath;

        [DataMember(Order = 3)]
        private string? _timingUrl;

        [DataMember(Order = 4)]
        private string? _timingRaceCode;

        [DataMember(Order = 5)]
        private int _timingRetryGetSession = 1800;

        #region Constructeurs
        /// <summary>
        /// Empty, so the only defaults come from field initializers and _logPath and _timingUrl
        /// start null; a deserialized instance skips those initializers, so _timingRetryGetSession
        /// reads back as 0 when the data lacks it.
        /// </summary>
        public TslTimingDataStreamConfig() : base()
        {
        }
        #endregion

        #region Proprietes

        /// <summary>
        /// Config id
        /// </summary>
        [Browsable(false)]
        public long SessionId
        {
            get { return _sessionId; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();
                _sessionId = value;
                OnPropertyChanged("SessionId");
            }
        }

        /// <summary>
        /// Le chemin vers le fichier de log
        /// </summary>
        [DisplayName("Log path")]
        [Description("The path to the log file.")]
        [PropertyOrder(10)]
        [Browsable(true)]
        [Required]
        public string LogPath
        {
            get { return _logPath; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();
                _logPath = value;
                OnPropertyChanged("LogPath");
            }
        }

        /// <summary>
        /// DataStream type
        /// </summary>
        [Browsable(false)]
        public EDataStream DataStreamType
        {
            get
            {
                return EDataStream.Tsl_Timing;
            }
        }

        /// <summary>
        /// URL to the timing service
        /// </summary>
        [DisplayName("Url")]
        [Description("The url to the timing service.")]
        [PropertyOrder(1)]
        [Browsable(true)]
        [Required]
        [RegularExpression(@"^((((H|h)(T|t)|(F|f))(T|t)(P|p)((S|s)?))\://)?(www.|[a-zA-Z0-9].)[a-zA-Z0-9\-\.]+\.[a-zA-Z]{2,6}(\:[0-9]{1,5})*(/($|[a-zA-Z0-9\.\,\;\?\'\\\+&amp;%\$#\=~_\-]+))*$")]
        public string? TimingUrl
        {
            get { return _timingUrl; }
            set
            {
                // The RegularExpression is not checked by this setter; any string, null included,
                // is stored. The pattern accepts an optional http, https, ftp or ftps scheme in
                // any letter case followed by ://, then a host ending in a dot and 2 to 6 letters,
                // then optional :port groups of up to 5 digits and slash-separated path segments.
                if (_isReadOnly)
                    throw base.GetNoEditableException();
                _timingUrl = value;
                OnPropertyChanged("TimingUrl");
            }
        }

        /// <summary>
        /// Has no [Required], unlike TimingUrl, so null or empty is a valid stored value.
        /// </summary>
        [DisplayName("Race code")]
        [Description("(optional) The race code corresponding to the race.")]
        [PropertyOrder(2)]
        [Browsable(true)]
        public string? TimingRaceCode
        {
            get { return _timingRaceCode; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                _timingRaceCode = value;
                OnPropertyChanged("TimingRaceCode");
            }
        }

        /// <summary>
        /// Retry number if error occured
        /// </summary>
        [DisplayName("Retry number")]
        [Description("Number of time we try to get the session data in case of error. By default 1800 (equivalent to 30min).")]
        [PropertyOrder(3)]
        [Browsable(true)]
        public int TimingRetryGetSession
        {
            get { return _timingRetryGetSession; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                // No bounds: 0 or a negative count is stored as given.
                _timingRetryGetSession = value;
                OnPropertyChanged("TimingRetryGetSession");
            }
        }

        #endregion

        /// <summary>
        /// Copies the five data members straight into a new instance's fields, bypassing setters,
        /// so neither the read-only check nor notification runs; base state such as _isReadOnly is
        /// not copied.
        /// </summary>
        public override object? Clone()
        {
            return new TslTimingDataStreamConfig()
            {
                _logPath = _logPath,
                _sessionId = _sessionId,
                _timingRaceCode = _timingRaceCode,
                _timingUrl = _timingUrl,
                _timingRetryGetSession = _timingRetryGetSession
            };
        }

        /// <summary>
        /// The serializer skips constructors, so _usePropertyChanged, which is not a data member,
        /// would keep its default; this runs before the fields are read.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // this member is not [DataMember]
            _usePropertyChanged = true;
        }

    }
}
