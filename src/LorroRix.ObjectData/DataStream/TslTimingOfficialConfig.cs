/*
 * Holds the settings for the official TSL timing connection: server host and port, login and
 * password, an API key and shared secret, a retry count, a log path and a session id. Every setter
 * throws the base class's no-editable exception while _isReadOnly is set, and otherwise stores the
 * value and passes the property name to OnPropertyChanged. The nine [DataMember] fields are read
 * and written directly by the serializer and by Clone, so setters never run during loading or
 * copying. OnDeserializing sets the one base flag the serializer does not restore.
 */
using Atom.Mvp;
using LorroRix.StaticData;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Atom.Core.Editors;

namespace LorroRix.ObjectData.DataStream
{
    [Serializable]
    [DataContract]
    public class TslTimingOfficialConfig : ReadOnlyViewModelBase, IDataStreamConfig
    {
        /// <summary>
        /// Serialized names come from these private field names, so a rename breaks reading
        /// previously stored configs; Order 1 to 9 fixes their sequence.
        /// </summary>
        [DataMember(Order = 1)]
        private long _sessionId;

        [DataMember(Order = 2)]
        private string _logPath;

        [DataMember(Order = 3)]
        private string _serverHostName;

        /// <summary>
        /// 5100 and the 1800 below apply only to instances made with new; deserialized ones skip
        /// initializers, so a missing member reads back as 0.
        /// </summary>
        [DataMember(Order = 4)]
        private int _serverPortNumber = 5100;

        [DataMember(Order = 5)]
        private string _userName;

        [DataMember(Order = 6)]
        private string _userPassword;

        [DataMember(Order = 7)]
        private int _timingRetryGetSession = 1800;

        /// <summary>
        /// Like the password, both keys are data members and are serialized and cloned as plain
        /// strings.
        /// </summary>
        [DataMember(Order = 8)]
        private string _apiKey;

        [DataMember(Order = 9)]
        private string _sharedSecretKey;

        #region Constructeurs
        /// <summary>
        /// Adds nothing to the base constructor, so every string field stays null until it is set.
        /// </summary>
        public TslTimingOfficialConfig() : base()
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
        [Description("Path to the log file.")]
        [Category("Logs")]
        [PropertyOrder(8)]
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
                // Get-only and not stored, so every instance, including clones and loaded ones,
                // reports EDataStream.Tsl_Timing_Official.
                return EDataStream.Tsl_Timing_Official;
            }
        }

        /// <summary>
        /// Server host name to which you want to connect
        /// </summary>
        [DisplayName("Server host")]
        [Description("Server host name to which you want to connect.")]
        [Category("Connection")]
        [PropertyOrder(1)]
        [Browsable(true)]
        [Required]
        public string ServerHostName
        {
            get { return _serverHostName; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();
                _serverHostName = value;
                OnPropertyChanged("ServerHostName");
            }
        }

        /// <summary>
        /// Server port number
        /// </summary>
        [DisplayName("Server port")]
        [Description("Server port number.")]
        [Category("Connection")]
        [PropertyOrder(2)]
        [Required]
        [Browsable(true)]
        public int ServerPortNumber
        {
            get { return _serverPortNumber; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                // No range check: 0, negative or out-of-range port numbers are stored as given.
                _serverPortNumber = value;
                OnPropertyChanged("ServerPortNumber");
            }
        }

        /// <summary>
        /// Ftp user name used to login
        /// </summary>
        [DisplayName("Login")]
        [Description("User name used to login.")]
        [Category("Connection")]
        [PropertyOrder(3)]
        [Required]
        [Browsable(true)]
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Ftp user password used to login
        /// </summary>
        [DisplayName("Password")]
        [Description("User password used to login.")]
        [Category("Connection")]
        [PropertyOrder(4)]
        [Required]
        [DataType(DataType.Password)]
        [Browsable(true)]
        public string UserPassword
        {
            get { return _userPassword; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                // DataType.Password only marks the property for editors; the value is held,
                // serialized and cloned as an ordinary string.
                _userPassword = value;
                OnPropertyChanged("UserPassword");
            }
        }

        [DisplayName("API key")]
        [Description("API key provided by TSL to authentify the user.")]
        [Category("Connection")]
        [PropertyOrder(5)]
        [Required]
        [Browsable(true)]
        public string ApiKey
        {
            get { return _apiKey; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                // No format check; [Required] is metadata only, so null or empty keys are stored
                // as given.
                _apiKey = value;
                OnPropertyChanged("ApiKey");
            }
        }

        [DisplayName("Secret Shared key")]
        [Description("Secret shared key provided by TSL to use during the autentification process.")]
        [Category("Connection")]
        [PropertyOrder(6)]
        [Required]
        [Browsable(true)]
        public string SharedSecretKey
        {
            get { return _sharedSecretKey; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                _sharedSecretKey = value;
                OnPropertyChanged("SharedSecretKey");
            }
        }

        /// <summary>
        /// Retry number if error occured
        /// </summary>
        [DisplayName("Retry (s)")]
        [Description("Number of time we try to get the session data in case of error. By default 1800 (equivalent to 30min).")]
        [Category("Connection")]
        [PropertyOrder(7)]
        [Browsable(true)]
        public int TimingRetryGetSession
        {
            get { return _timingRetryGetSession; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                // Stored without bounds, so 0 or a negative retry count is accepted.
                _timingRetryGetSession = value;
                OnPropertyChanged("TimingRetryGetSession");
            }
        }

        #endregion

        /// <summary>
        /// Copies all nine data members into a new instance by direct field assignment, so the
        /// read-only check and notifications are skipped. The clone's _isReadOnly is left as its
        /// constructor sets it, and a newly added field must also be listed here or the clone keeps
        /// its default.
        /// </summary>
        public override object? Clone()
        {
            return new TslTimingOfficialConfig()
            {
                _logPath = _logPath,
                _sessionId = _sessionId,
                _serverHostName = _serverHostName,
                _serverPortNumber = _serverPortNumber,
                _userName = _userName,
                _userPassword = _userPassword,
                _timingRetryGetSession = _timingRetryGetSession,
                _apiKey = _apiKey,
                _sharedSecretKey = _sharedSecretKey
            };
        }

        /// <summary>
        /// Runs before the fields are filled; since the serializer creates the object without a
        /// constructor, _usePropertyChanged, which is not a data member, is set to true here.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // this member is not [DataMember]
            _usePropertyChanged = true;
        }

    }
}
