/*
 * Holds the editable connection, logging and power-mode settings for the AlKamelV2 data stream as
 * a data-contract object whose private fields are the serialized members. Every public setter
 * follows the same order: throw the exception from GetNoEditableException when the inherited
 * _isReadOnly flag is set, adjust the value where needed, store it, then call OnPropertyChanged
 * with the property name. The string settings for power-mode display names, colors and the safety
 * car name fall back to the public default constants in two cases. On read, a null field returns
 * the default, and on write, a blank value is replaced by the default. Clone copies the raw fields
 * into a new instance, and the OnDeserializing callback prepares inherited state before stored
 * members are read.
 */
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.StaticData;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.DataStream
{
    /// <summary>
    /// Configuration class that AlKamelV2 data stream.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AlKamelV2Config : ReadOnlyViewModelBase, IDataStreamConfig, IDataStreamFE
    {
        #region Public constants
        /// <summary>
        /// Default display names for the three power modes, each used in three places: the field
        /// initializer, the getter's fallback when the field is null, and the setter's replacement
        /// for a blank value. These strings are not derived from the integer power values, so
        /// changing PowerModeStandard to 210 leaves the name at "200kW" unless the name is changed
        /// too.
        /// </summary>
        public const string DefaultPowerModeStandardName = "200kW";
        public const string DefaultPowerModeAttackName = "235kW";
        public const string DefaultPowerModeFanboostName = "250kW";
        /// <summary>
        /// Default colors for the same three modes, applied by the color fields, getters and
        /// setters in the same three places as the names; nothing here checks their format.
        /// </summary>
        public const string DefaultPowerModeStandardColor = "#FFFFFFFF";
        public const string DefaultPowerModeAttackColor = "#FF02A6D5";
        public const string DefaultPowerModeFanboostColor = "#FF800080";
        /// <summary>
        /// Default for GenericSafetyCarName, used the same way: field initializer, null fallback on
        /// read and blank replacement on write.
        /// </summary>
        public const string DefaultSafetyCarName = "SC";
        #endregion

        #region Private properties
        /// <summary>
        /// Each private field is a data member, and without an explicit Name the serialized name is
        /// the field name, so renaming a field means stored configurations no longer fill it.
        /// Orders run from 1 to 20 with no gaps, and every field here is also copied by Clone, so a
        /// new setting takes a new field, the next Order and a new line in Clone.
        /// </summary>
        [DataMember(Order = 1)]
        private long _sessionId = 0;

        [DataMember(Order = 2)]
        private string _logPath = null;

        [DataMember(Order = 3)]
        private string _serverHostName = null;

        /// <summary>
        /// Defaults in these initializers apply when an instance is constructed. A data-contract
        /// serializer creates objects without running constructors or initializers, so a member
        /// absent from stored data stays at its type default: 0 for this port, not 11001.
        /// </summary>
        [DataMember(Order = 4)]
        private int _serverPortNumber = 11001;

        [DataMember(Order = 5)]
        private string _userName = null;

        [DataMember(Order = 6)]
        private string _userPassword = null;

        /// <summary>
        /// Seconds, as the editor label "Retry (s)" shows; 1800 s is 30 minutes.
        /// </summary>
        [DataMember(Order = 7)]
        private int _timingRetryGetSession = 1800;

        [DataMember(Order = 8)]
        private bool _useRealGps = true;

        /// <summary>
        /// Power values in kW for the standard, attack and fan-boost modes default to 200, 235 and
        /// 250; they are separate from the display names, which merely start with the same numbers.
        /// </summary>
        [DataMember(Order = 9)]
        private int _powerModeStandard = 200;

        [DataMember(Order = 10)]
        private int _powerModeAttack = 235;
        [DataMember(Order = 11)]
        private int _powerModeFanboost = 250;

        [DataMember(Order = 12)]
        private int _fullLoadMeanTime = 30;

        [DataMember(Order = 13)]
        private bool _disableSSL = false;

        /// <summary>
        /// Initialized to the defaults, but a field can still be null after reading stored data
        /// that lacks these members; the getters below cover that case with the ?? fallback.
        /// </summary>
        [DataMember(Order = 14)]
        private string _powerModeStandardDisplayName = DefaultPowerModeStandardName;

        [DataMember(Order = 15)]
        private string _powerModeAttackDisplayName = DefaultPowerModeAttackName;

        [DataMember(Order = 16)]
        private string _powerModeFanboostDisplayName = DefaultPowerModeFanboostName;

        [DataMember(Order = 17)]
        private string _powerModeStandardColor = DefaultPowerModeStandardColor;

        [DataMember(Order = 18)]
        private string _powerModeAttackColor = DefaultPowerModeAttackColor;

        [DataMember(Order = 19)]
        private string _powerModeFanboostColor = DefaultPowerModeFanboostColor;

        [DataMember(Order = 20)]
        private string _genericSafetyCarName = DefaultSafetyCarName;


        #endregion

        #region Public properties


        /// <summary>
        /// Session identifier.
        /// </summary>
        [Browsable(false)]
        public long SessionId 
        {
            get
            {
                return _sessionId;
            }
            set
            {
                // Read-only guard shared by every setter: the exception is thrown before any
                // assignment, so a read-only instance keeps its old value and raises no change
                // notification.
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }

                _sessionId = value;
                // The notification comes after the assignment, so a handler that reads SessionId
                // back sees the new value; although Browsable(false) hides it from editors, it is
                // still serialized and cloned.
                OnPropertyChanged(nameof(SessionId)); 
            }
        }

        // Export and import properties

        /// <summary>
        /// The path of logs for the current dataservice.
        /// </summary>
        [DisplayName("Log path")]
        [Description("Path to the log file.")]
        [Category("Logs")]
        [PropertyOrder(7)]
        [Browsable(true)]
        [Required]
        public string LogPath
        {
            get
            {
                return _logPath;
            }
            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }

                // Required is validation metadata only; the setter itself accepts null or an empty
                // path and stores it unchanged.
                _logPath = value;
                OnPropertyChanged(nameof(LogPath));
            }
        }

        [Browsable(false)]
        public EDataStream DataStreamType
        {
            get
            {
                // Fixed value with no backing field: it is not a data member, has no setter and so
                // is unaffected by the read-only flag.
                return EDataStream.AlKamelV2;
            }
        }
        /// <summary>
        /// Ip address server
        /// </summary>
        [DisplayName("Server host")]
        [Description("Server host name to which you want to connect.")]
        [Category("Connection")]
        [PropertyOrder(1)]
        [Browsable(true)]
        [Required]
        public string ServerHostName 
        { 
            get
            {
                return _serverHostName;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }

                // Stored as given, with no trimming or null check; Required only marks the
                // property for whatever validates annotations.
                _serverHostName = value;
                OnPropertyChanged(nameof(ServerHostName)); 
            }
        }
        /// <summary>
        /// The port to the IP address.
        /// </summary>
        [DisplayName("Server port")]
        [Description("Server port number.")]
        [Category("Connection")]
        [PropertyOrder(2)]
        [Required]
        [Browsable(true)]
        public int ServerPortNumber 
        { 
            get
            {
                return _serverPortNumber;
            }
            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }

                // Any int is accepted here, including 0, negative numbers or values above 65535;
                // 11001 is only the constructor default.
                _serverPortNumber = value;
                OnPropertyChanged(nameof(ServerPortNumber)); 
            }
        }

        /// <summary>
        /// Username
        /// </summary>
        [DisplayName("Login")]
        [Description("User name used to login.")]
        [Category("Connection")]
        [PropertyOrder(3)]
        [Required]
        [Browsable(true)]
        public string UserName 
        {
            get
            {
                return _userName;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }

                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }
        /// <summary>
        /// Password
        /// </summary>
        [DisplayName("Password")]
        [Description("User password used to login.")]
        [Category("Connection")]
        [PropertyOrder(4)]
        [Required]
        [Browsable(true)]
        [DataType(DataType.Password)]
        public string UserPassword 
        { 
            get
            {
                return _userPassword;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }

                // DataType.Password only tells editors how to present the value; the setter stores
                // the string unchanged, and serialization and Clone treat it like the other data
                // members.
                _userPassword = value;
                OnPropertyChanged(nameof(UserPassword));
            }
        }


        /// <summary>
        /// Timer before we retry to get the session when is a timing
        /// </summary>
        [DisplayName("Retry (s)")]
        [Description("Number of time we try to get the session data in case of error. By default 1800 (equivalent to 30min).")]
        [Category("Connection")]
        [PropertyOrder(5)]
        [Browsable(true)]
        public int TimingRetryGetSession 
        { 
            get
            {
                return _timingRetryGetSession;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }

                // No range is enforced: 0 or a negative number is stored as given.
                _timingRetryGetSession = value;
                OnPropertyChanged(nameof(TimingRetryGetSession));

            }
        }

        [DisplayName("Disable SSL")]
        [Description("Disabled the ssl protocol when LorroRix try to connect to the datastream")]
        [Category("Connection")]
        [PropertyOrder(6)]
        [Browsable(true)]
        public bool DisableSSL 
        { 
            get
            {
                return _disableSSL;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                _disableSSL = value;
                OnPropertyChanged(nameof(DisableSSL));

            }
        }

        /// <summary>
        /// A secure way to get real gps data
        /// </summary>
        [DisplayName("Use real GPS")]
        [Description("Use real GPS data instead of corrected Gps.")]
        [Category("Gps")]
        [PropertyOrder(8)]
        [Browsable(false)]
        public bool UseRealGps
        {
            get
            {
                return _useRealGps;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // Browsable(false) hides this from property editors, yet the value keeps its
                // default of true, is still a data member and is copied by Clone.
                _useRealGps = value; 
                OnPropertyChanged(nameof(UseRealGps)); 

            }
        }

        /// <summary>
        /// Power mode standard value
        /// </summary>
        [DisplayName("Power mode Standard")]
        [Description("The standard power mode value in kw.")]
        [Category("Formula E")]
        [Range(100, int.MaxValue, ErrorMessage = "The value must be greater than 100 kw.")]
        [PropertyOrder(9)]
        [Browsable(true)]
        public int PowerModeStandard 
        {
            get
            {
                return _powerModeStandard;
            }
            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }

                // The Range attribute is inclusive and metadata only: 100 passes it, and the
                // setter stores any value, 50 included, unless the editing layer validates
                // annotations first.
                _powerModeStandard = value; 
                OnPropertyChanged(nameof(PowerModeStandard)); 
            }
        }

        /// <summary>
        /// Power mode standard display name
        /// </summary>
        [DisplayName("Power mode Standard display name")]
        [Description("The display name of the standard power mode.")]
        [Category("Formula E")]
        [PropertyOrder(10)]
        [Browsable(true)]
        public string PowerModeStandardDisplayName
        {
            // Only null falls back to the default; an empty or whitespace string that arrived
            // through deserialization is returned as is, because only the setter replaces blanks.
            get
            {
                // For backwards compatibility when nothing is filled we have to deliver a default value
                return _powerModeStandardDisplayName ?? DefaultPowerModeStandardName;
            }
            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // Don't use empty values.
                if (String.IsNullOrWhiteSpace(value))
                {
                    // Example: assigning "" or "  " stores "200kW" and still raises the change
                    // notification, so clearing the field in an editor resets it to the default.
                    value = DefaultPowerModeStandardName;
                }

                _powerModeStandardDisplayName = value;
                OnPropertyChanged(nameof(PowerModeStandardDisplayName));
            }
        }

        /// <summary>
        /// Power mode standard Color
        /// </summary>
        [DisplayName("Power mode Standard Color")]
        [Description("The Color of the standard power mode.")]
        [Category("Formula E")]
        [PropertyOrder(11)]
        [Browsable(true)]
        public string PowerModeStandardColor
        {
            get
            {
                // For backwards compatibility when nothing is filled we have to deliver a default value
                return _powerModeStandardColor ?? DefaultPowerModeStandardColor;
            }
            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // Don't use empty values.
                if (String.IsNullOrWhiteSpace(value))
                {
                    // Same blank-to-default rule as the name; any non-blank string, such as "red",
                    // is stored without a color format check.
                    value = DefaultPowerModeStandardColor;
                }

                _powerModeStandardColor = value;
                OnPropertyChanged(nameof(PowerModeStandardColor));
            }
        }

        /// <summary>
        /// Power mode attack value
        /// </summary>
        [DisplayName("Power mode Attack")]
        [Description("The attack power mode value in kw.")]
        [Category("Formula E")]
        [PropertyOrder(12)]
        [Range(100, int.MaxValue, ErrorMessage = "The value must be greater than 100 kw.")]
        [Browsable(true)]
        public int PowerModeAttack 
        { 
            get
            {
                return _powerModeAttack;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // Stored without any check against PowerModeStandard or PowerModeFanboost, so the
                // three values may be equal or in any order.
                _powerModeAttack = value; 
                OnPropertyChanged(nameof(PowerModeAttack)); 
            }
        }

        /// <summary>
        /// Power mode attack display name
        /// </summary>
        [DisplayName("Power mode Attack display name")]
        [Description("The display name of the Attack power mode.")]
        [Category("Formula E")]
        [PropertyOrder(13)]
        [Browsable(true)]
        public string PowerModeAttackDisplayName
        {
            get
            {
                // For backwards compatibility when nothing is filled we have to deliver a default value
                return _powerModeAttackDisplayName ?? DefaultPowerModeAttackName;
            }
            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // Don't use empty values.
                if (String.IsNullOrWhiteSpace(value))
                {
                    // Example: a blank attack name becomes "235kW", whatever the current
                    // PowerModeAttack value is.
                    value = DefaultPowerModeAttackName;
                }

                _powerModeAttackDisplayName = value;
                OnPropertyChanged(nameof(PowerModeAttackDisplayName));
            }
        }

        /// <summary>
        /// Power mode attack color
        /// </summary>
        [DisplayName("Power mode Attack Color")]
        [Description("The Color of the Attack power mode.")]
        [Category("Formula E")]
        [PropertyOrder(14)]
        [Browsable(true)]
        public string PowerModeAttackColor
        {
            get
            {
                // For backwards compatibility when nothing is filled we have to deliver a default value
                return _powerModeAttackColor ?? DefaultPowerModeAttackColor;
            }
            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // Don't use empty values.
                if (String.IsNullOrWhiteSpace(value))
                {
                    // Blank input becomes DefaultPowerModeAttackColor, so this setter never leaves
                    // the field null.
                    value = DefaultPowerModeAttackColor;
                }

                _powerModeAttackColor = value;
                OnPropertyChanged(nameof(PowerModeAttackColor));
            }
        }

        /// <summary>
        /// Power mode value fan boost
        /// </summary>
        [DisplayName("Power mode Fan boost")]
        [Description("The fan boost power mode value in kw.")]
        [Category("Formula E")]
        [Range(100, int.MaxValue, ErrorMessage = "The value must be greater than 100 kw.")]
        [PropertyOrder(15)]
        [Browsable(true)]
        public int PowerModeFanboost 
        {
            get
            {
                return _powerModeFanboost;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // Same inclusive Range metadata as the other power values; the setter itself
                // enforces nothing.
                _powerModeFanboost = value; 
                OnPropertyChanged(nameof(PowerModeFanboost));
            }
        }

        /// <summary>
        /// Power mode Fan boost display name
        /// </summary>
        [DisplayName("Power mode Fan boost display name")]
        [Description("The display name of the Attack power mode.")]
        [Category("Formula E")]
        [PropertyOrder(16)]
        [Browsable(true)]
        public string PowerModeFanboostDisplayName
        {
            get
            {
                // For backwards compatibility when nothing is filled we have to deliver a default value
                return _powerModeFanboostDisplayName ?? DefaultPowerModeFanboostName;
            }
            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // Don't use empty values.
                if (String.IsNullOrWhiteSpace(value))
                {
                    value = DefaultPowerModeFanboostName;
                }

                // Blank input becomes "250kW"; any other text, including a name that disagrees
                // with PowerModeFanboost, is kept as given.
                _powerModeFanboostDisplayName = value;
                OnPropertyChanged(nameof(PowerModeFanboostDisplayName));
            }
        }


        /// <summary>
        /// Power mode Fan boost Color
        /// </summary>
        [DisplayName("Power mode Fan boost color")]
        [Description("The color of the Attack power mode.")]
        [Category("Formula E")]
        [PropertyOrder(17)]
        [Browsable(true)]
        public string PowerModeFanboostColor
        {
            get
            {
                // For backwards compatibility when nothing is filled we have to deliver a default value
                return _powerModeFanboostColor ?? DefaultPowerModeFanboostColor;
            }
            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // Don't use empty values.
                if (String.IsNullOrWhiteSpace(value))
                {
                    value = DefaultPowerModeFanboostColor;
                }

                // Blank input becomes DefaultPowerModeFanboostColor, so after a set through this
                // property the field is never null or blank.
                _powerModeFanboostColor = value;
                OnPropertyChanged(nameof(PowerModeFanboostColor));
            }
        }

       

        /// <summary>
        /// Value in second of the mean time of the full load on a current lap
        /// </summary>
        [DisplayName("Full load mean time")]
        [Description("The mean time of the full load on a lap (s). When it's equal to 0 a value of 30 seconds is used.")]
        [Category("Formula E")]
        [Range(0, int.MaxValue, ErrorMessage = "The value must be greater than 0 s.")]
        [PropertyOrder(19)]
        [Browsable(true)]
        public int FullLoadMeanTime 
        { 
            get
            {
                return _fullLoadMeanTime;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }
                // The setter stores the value as given, 0 and negatives included; Range(0, ...) is
                // inclusive, so 0 passes annotation validation.
                _fullLoadMeanTime = value;
                OnPropertyChanged(nameof(FullLoadMeanTime));
            }
        }

        /// <summary>
        /// Generic safety car name when its number is not specified in the stream.
        /// </summary>
        [DisplayName("Generic safety car name")]
        [Description("The generic safety car name when its number is not specified in the stream.")]
        [Category("Safety car")]
        [PropertyOrder(20)]
        [Browsable(true)]
        public string GenericSafetyCarName
        {
            get
            {
                // For backwards compatibility when nothing is filled we have to deliver a default value
                return _genericSafetyCarName ?? DefaultSafetyCarName;
            }

            set
            {
                if (_isReadOnly)
                {
                    throw GetNoEditableException();
                }

                // Don't use empty values.
                if (String.IsNullOrWhiteSpace(value))
                {
                    // Example: a blank or whitespace name is stored as "SC".
                    value = DefaultSafetyCarName;
                }

                _genericSafetyCarName = value;
                OnPropertyChanged(nameof(GenericSafetyCarName));
            }
        }

        #endregion


        /// <summary>
        /// Copies every data-member field directly through an object initializer, so the setters'
        /// read-only check, blank replacement and change notifications are all bypassed. A null
        /// display name or color therefore stays null in the copy and still falls back in its
        /// getter. Strings are shared references, and because strings are immutable neither
        /// instance can alter the other's values; DataStreamType needs no copy since it is fixed.
        /// </summary>
        public override object Clone()
        {
            return new AlKamelV2Config()
            {
                // Export properties.
                _logPath = _logPath,
                _sessionId = _sessionId,
                _serverHostName = _serverHostName,
                _serverPortNumber = _serverPortNumber,
                _userName = _userName,
                _userPassword = _userPassword,
                _timingRetryGetSession = _timingRetryGetSession,
                // Option properties.
                _useRealGps = _useRealGps,
                _powerModeStandard = _powerModeStandard,
                _powerModeAttack = _powerModeAttack,
                _powerModeFanboost = _powerModeFanboost,
                _fullLoadMeanTime = _fullLoadMeanTime,
                _disableSSL = _disableSSL,
                _powerModeAttackDisplayName = _powerModeAttackDisplayName,
                _powerModeStandardDisplayName = _powerModeStandardDisplayName,
                _powerModeFanboostDisplayName = _powerModeFanboostDisplayName,
                _powerModeAttackColor = _powerModeAttackColor,
                _powerModeStandardColor = _powerModeStandardColor,
                _powerModeFanboostColor = _powerModeFanboostColor,
                _genericSafetyCarName = _genericSafetyCarName,
            };
        }

        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // Data-contract deserialization runs no constructor, so this callback, invoked before
            // any member is read, sets the inherited _usePropertyChanged flag on the new object;
            // the members themselves are then written straight to the fields, not through the
            // setters.
            _usePropertyChanged = true;
        }
    }
}
