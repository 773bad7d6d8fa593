/*
 * Holds the editable settings for the SwissTiming data stream: FTP or SFTP connection, remote
 * folder and read interval, a local download directory, a log path and a UTC conversion flag.
 * Every setter checks the inherited _isReadOnly flag first and throws the base class's no-editable
 * exception when it is set; a value that is stored is then announced by passing the property name
 * to OnPropertyChanged. Serialization works on the [DataMember] backing fields, not the
 * properties, so no setter runs while loading. Clone copies those fields into a fresh instance,
 * and OnDeserializing sets the one base flag that serialization does not carry.
 */
using Atom.Core;
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.StaticData;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.DataStream
{
    /// <summary>
    /// With [DataContract] present, DataContractSerializer includes only the members marked
    /// [DataMember]; [Serializable] also makes the type usable by formatters that write every
    /// field.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SwissTimingConfig : ReadOnlyViewModelBase, IDataStreamConfig
    {
        /// <summary>
        /// No Name is given on these [DataMember] attributes, so each serialized element is named
        /// after its private field; renaming a field stops previously stored values for it from
        /// loading. Order sets the sequence of the elements.
        /// </summary>
        [DataMember(Order = 1)]
        private long _sessionId;

        [DataMember(Order = 2)]
        private string _logPath;

        [DataMember(Order = 3)]
        private string? _ftpServerHostName;

        /// <summary>
        /// The 22 here and the 1800, 10000 and true defaults below apply only to instances built
        /// with new; the serializer creates objects without running field initializers, so a stored
        /// config lacking one of these members reads back as 0 or false.
        /// </summary>
        [DataMember(Order = 4)]
        private int _ftpServerPortNumber = 22;

        [DataMember(Order = 5)]
        private string? _ftpUserName;

        [DataMember(Order = 6)]
        private string? _ftpUserPassword;

        [DataMember(Order = 7)]
        private int _timingRetryGetSession = 1800;

        [DataMember(Order = 8)]
        private string _ftpFolderPath;

        [DataMember(Order = 9)]
        private int _ftpReadDataInterval = 10000;

        [DataMember(Order = 10)]
        private string _localReadFilesDirectory;

        [DataMember(Order = 11)]
        private bool _convertPassingTimeToUtcWithEventLocalTimeOffset = true;

        [DataMember(Order = 12)]
        private bool _useSFTPProtocol = true;

        /// <summary>
        /// The constructor is the only place _localReadFilesDirectory gets a default: a
        /// SwissTimingFtp subfolder under the path PathTools returns for DataStreamLogs. A
        /// deserialized instance skips this and keeps whatever the data holds.
        /// </summary>
        public SwissTimingConfig() : base()
        {
            // Local directory where the ftp files are downloaded
            _localReadFilesDirectory = Path.Combine(PathTools.GetApplicationLocalAppDataPath("DataStreamLogs", false), "SwissTimingFtp");
        }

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
                // A read-only instance throws here and keeps its old value; no range or duplicate
                // check is made on the id.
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
        [PropertyOrder(11)]
        [Browsable(true)]
        [Required]
        public string LogPath
        {
            get { return _logPath; }
            set
            {
                // [Required] is metadata only: this setter stores null or empty strings as given,
                // so enforcement happens wherever the DataAnnotations attributes are validated.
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
                // Get-only with no backing field, so it is never serialized; every instance, new,
                // cloned or loaded, reports EDataStream.SwissTiming.
                return EDataStream.SwissTiming;
            }
        }

        /// <summary>
        /// Ftp server host name to which you want to connect
        /// </summary>
        [DisplayName("Ftp server host")]
        [Description("FTP server host name to which you want to connect.")]
        [Category("Connection")]
        [PropertyOrder(1)]
        [Browsable(true)]
        [Required]
        public string? FtpServerHostName
        {
            get { return _ftpServerHostName; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();
                _ftpServerHostName = value;
                OnPropertyChanged("FtpServerHostName");
            }
        }

        /// <summary>
        /// Ftp server port number
        /// </summary>
        [DisplayName("Ftp server port")]
        [Description("Ftp server port number.")]
        [Category("Connection")]
        [PropertyOrder(2)]
        [Required]
        [Browsable(true)]
        public int FtpServerPortNumber
        {
            get { return _ftpServerPortNumber; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                // No range check: 0, negative values or values above 65535 are stored as given.
                _ftpServerPortNumber = value;
                OnPropertyChanged("FtpServerPortNumber");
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
        public string? FtpUserName
        {
            get { return _ftpUserName; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                _ftpUserName = value;
                OnPropertyChanged("FtpUserName");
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
        public string? FtpUserPassword
        {
            get { return _ftpUserPassword; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                // The password is an ordinary string [DataMember], so it is serialized and cloned
                // like the other settings; DataType.Password is only a hint for editors.
                _ftpUserPassword = value;
                OnPropertyChanged("FtpUserPassword");
            }
        }

        /// <summary>
        /// Use SFTP protocol instead of basic FTP protocol
        /// </summary>
        [DisplayName("Use SFTP")]
        [Description("Uses the secure SFTP protocol instead of basic FTP protocol.")]
        [Category("Connection")]
        [PropertyOrder(5)]
        [Required]
        [Browsable(true)]
        public bool UseSFTPProtocol
        {
            get { return _useSFTPProtocol; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                _useSFTPProtocol = value;
                OnPropertyChanged("UseSFTPProtocol");
            }
        }

        /// <summary>
        /// Retry number if error occured
        /// </summary>
        [DisplayName("Retry (s)")]
        [Description("Number of time we try to get the session data in case of error. By default 1800 (equivalent to 30min).")]
        [Category("Connection")]
        [PropertyOrder(10)]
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

        /// <summary>
        /// The Ftp raw data folder path
        /// </summary>
        [DisplayName("Ftp folder")]
        [Description("Path to the ftp folder to read.")]
        [Category("Connection")]
        [PropertyOrder(7)]
        [Browsable(true)]
        public string? FtpFolderPath
        {
            get { return _ftpFolderPath; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                _ftpFolderPath = value;
                OnPropertyChanged("FtpFolderPath");
            }
        }

        /// <summary>
        /// Read files frequency in ms 
        /// </summary>
        [DisplayName("Ftp read interval")]
        [Description("Read files frequency in ms (min 100ms)")]
        [Category("Connection")]
        [PropertyOrder(8)]
        [Required]
        [Browsable(true)]
        public int FtpReadDataInterval
        {
            get { return _ftpReadDataInterval; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();
                // Values under 100 are dropped silently, with no exception and no notification:
                // setting 50 leaves the previous value (10000 by default) in place, and the caller
                // cannot tell the assignment was ignored.
                if (value >= 100)
                {
                    _ftpReadDataInterval = value;
                    OnPropertyChanged("FtpReadDataInterval");
                }
            }
        }

        /// <summary>
        /// Local directory where the ftp files are downloaded
        /// </summary>
        [DisplayName("Local files directory")]
        [Category("Connection")]
        [Description("The local directory where the ftp files are downloaded")]
        [PropertyOrder(9)]
        [Required]
        [Browsable(true)]
        public string? LocalReadFilesDirectory
        {
            get { return _localReadFilesDirectory; }
            set
            {
                if (_isReadOnly)
                    throw base.GetNoEditableException();

                _localReadFilesDirectory = value;
                OnPropertyChanged("LocalReadFilesDirectory");
            }
        }

        /// <summary>
        /// Convert the feed passing times to UTC
        /// </summary>
        [DisplayName("Passing time to UTC")]
        [Category("Feed data")]
        [Description("Set to true to convert the feed passing times to UTC. The local time offset defined in the event will be used to perform the conversion.")]
        [PropertyOrder(12)]
        [Required]
        [Browsable(true)]
        public bool ConvertPassingTimeToUtcWithEventLocalTimeOffset
        {
            get { return _convertPassingTimeToUtcWithEventLocalTimeOffset; }
            set
            {
                if (_isReadOnly)
                    throw GetNoEditableException();

                // nameof makes the notified name follow a rename of the property; the other
                // setters pass string literals that must be kept in step by hand.
                _convertPassingTimeToUtcWithEventLocalTimeOffset = value;
                OnPropertyChanged(nameof(ConvertPassingTimeToUtcWithEventLocalTimeOffset));
            }
        }

        #endregion

        /// <summary>
        /// The object initializer assigns private fields directly, which the class may do on
        /// another instance, so no setter runs: there is no read-only check, no notification, and
        /// the 100 ms minimum is not re-applied. The new object's constructor runs first, and its
        /// computed local directory is then replaced by this instance's value. Only the twelve data
        /// members are copied; base state such as _isReadOnly is left as the constructor sets it,
        /// and a field added later must also be listed here.
        /// </summary>
        public override object? Clone()
        {
            return new SwissTimingConfig()
            {
                _logPath = _logPath,
                _sessionId = _sessionId,
                _ftpServerHostName = _ftpServerHostName,
                _ftpServerPortNumber = _ftpServerPortNumber,
                _ftpUserName = _ftpUserName,
                _ftpUserPassword = _ftpUserPassword,
                _timingRetryGetSession = _timingRetryGetSession,
                _ftpFolderPath = _ftpFolderPath,
                _ftpReadDataInterval = _ftpReadDataInterval,
                _localReadFilesDirectory = _localReadFilesDirectory,
                _convertPassingTimeToUtcWithEventLocalTimeOffset = _convertPassingTimeToUtcWithEventLocalTimeOffset,
                _useSFTPProtocol = _useSFTPProtocol
            };
        }

        /// <summary>
        /// Runs before any member is read back. Because the serializer builds the instance without
        /// a constructor, non-[DataMember] fields such as _usePropertyChanged would stay at their
        /// defaults (false for a bool), so it is set to true here.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // this member is not [DataMember]
            _usePropertyChanged = true;
        }

    }
}
