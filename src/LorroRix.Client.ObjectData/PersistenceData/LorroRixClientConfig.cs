/*
 * Holds the client's user settings as one object that XmlSerializer writes to and reads from a
 * settings file, and that a property grid edits. Public read/write properties serve both.
 * Browsable(false) keeps a property out of the grid, but XmlSerializer still saves it if it has a
 * public setter. Description, Category and DisplayName set how visible properties appear in the
 * grid. A few setters reject out-of-range values, and the PitBoardType setter rebuilds
 * PitBoardConfig whenever the board type changes. Clone builds a separate copy by assigning the
 * private fields directly, so the two objects share no nested configs or colour dictionaries.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Atom.Core;
using Atom.IO.PitBoard;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.PersistenceData;

/// <summary>
/// Client settings persisted through XmlSerializer. The XmlInclude attributes let the serializer
/// write and read the concrete pit board config types held in the PitBoardConfig property, which is
/// typed as the base class.
/// </summary>
[Serializable]
[XmlInclude(typeof(PitBoardSodaConfig))]
[XmlInclude(typeof(PitBoardCaselinerConfig))]
public class LorroRixClientConfig : ICloneable
{
    #region members

    /// <summary>
    /// Only read by Clone. VlcLibDirectory does not return this field.
    /// </summary>
    string _vlcLibDirectory = @"C:\Program Files\VideoLAN\VLC";

    /// <summary>
    /// Both ids are zero on a fresh instance and keep that value if the settings file has none.
    /// </summary>
    long _currentEventId;
    long _currentSessionId;

    /// <summary>
    /// No initializer, so this stays null until a file or a caller supplies a replayer config;
    /// Clone copies a null through as null.
    /// </summary>
    ReplayerConfig _replayerConfig;

    /// <summary>
    /// Web API defaults, used when the settings file holds no value: localhost, port 9000, enabled.
    /// </summary>
    string _webApiHostAddress = "localhost";
    int _webApiHostPort = 9000;
    bool _webApiEnabled = true;

    /// <summary>
    /// Both null until set; nothing in this class checks that the path exists or that the arguments
    /// are well formed.
    /// </summary>
    string _externalStrategyExePath;
    string _externalStrategyExeArgs;

    /// <summary>
    /// Starts at the enum's default value.
    /// </summary>
    StrategyEngineInstanceType _strategyEngineInstanceType;

    /// <summary>
    /// Each default is one comma-separated string. For example, "red flag" is a single keyword that
    /// contains a space, while _carKeywords holds four keywords: car, penalty, investigation and
    /// limit.
    /// </summary>
    string _greenKeywords    = "green";
    string _yellowKeywords   = "yellow";
    string _redKeywords      = "red flag";
    string _checkeredFlagKeywords    =   "checkered flag";
    string _fcyKeywords      = "full course yellow";
    string _safetyCarKeywords      = "safety car";
    string _carKeywords = "car,penalty,investigation,limit";


    /// <summary>
    /// Null on a fresh instance. Clone replaces a null value with a new ExportTimingConfigs, so a
    /// clone always has one even when the original does not.
    /// </summary>
    ExportTimingConfigs _exportTiming;

    bool _followCurrentSession;
    /// <summary>
    /// Moving-average defaults are 5 laps and a 100 s delta; the property setters below keep later
    /// values in range.
    /// </summary>
    int _movingAverageLapCount = 5;
    double _movingAverageDeltaLaptime = 100;

    /// <summary>
    /// User interface state: the ribbon starts minimized, and GPS and short names start off.
    /// </summary>
    bool _isRibbonToolbarMinimized = true;
    bool _isGpsActive;
    bool _useDriverShortName;

    #region Strategy Pitboard keys
    /// <summary>
    /// Pit board preset ids, zero until set, for the second-to-last lap, the last lap and all other
    /// laps.
    /// </summary>
    long _secondToLastLapPitPoardPreset;
    long _lastLapPitPoardPreset;
    long _otherLapsPitPoardPreset;

    string _pitPoardControlCarNumber;
    bool _isPitBoardAutoSelect;
    bool _isPitBoardAutoControl;
    bool _isPitBoardUseGps;

    /// <summary>
    /// Nullable, so an unset brightness stays distinct from a brightness of 0.
    /// </summary>
    double? _pitBoardBrightness;

    /// <summary>
    /// Distances for deploying and retracting the board. Both are zero until set, and their setters
    /// do no range check.
    /// </summary>
    int _pitBoardDeployTrackDistance;
    int _pitBoardRetractTrackDistance;

    bool _isPitBoardManualStintLapCountEnabled;
    int _pitBoardStintLapCount;
    #endregion

    /// <summary>
    /// The PitBoardType setter keeps these two fields in step; Clone copies both directly so the
    /// copied config survives.
    /// </summary>
    PitBoardType _pitBoardType;
    PitBoardConfig _pitBoardConfig;

    #endregion
 
    /// <summary>
    /// XmlSerializer needs this public parameterless constructor. It runs together with the field
    /// initializers before stored values are applied, so any value missing from the file keeps its
    /// default.
    /// </summary>
    public LorroRixClientConfig()
    {
        // Start with empty colour maps so a new instance can take entries without a null check.
        LocalCarColors = new SerializableDictionary<string, string>();
        LocalClassColors = new SerializableDictionary<string, string>();
    }

    #region Properties

    [Browsable(false)]
    public string VlcLibDirectory
    {
        get
        {
            // Always resolved against the application folder, so this value is never read from or
            // written to the settings file.
            return PathTools.GetFullPathFromApplication(@".\libvlc\win-x64\");
        }
    }

    /// <summary>
    /// Hidden from the property grid, but the public setter still lets XmlSerializer save and load
    /// the value.
    /// </summary>
    [Browsable(false)]
    public long CurrentEventId
    {
        get { return _currentEventId; }
        set { _currentEventId = value; }
    }

    [Browsable(false)]
    public long CurrentSessionId
    {
        get { return _currentSessionId; }
        set { _currentSessionId = value; }
    }

    [Browsable(false)]
    public ReplayerConfig ReplayerConfig
    {
        get { return _replayerConfig; }
        set { _replayerConfig = value; }
    }

    [Description("The web API server host address. Set it to 'localhost' to access the API only from the local computer. Set it to '*' to access the API from any computer. In this case you have to run this command in a Dos cmd as administrator. netsh http add urlacl http://*:9000/ user = Everyone")]
    [Category("Web API")]
    [DisplayName("Web API host address")]
    [Browsable(true)]
    public string WebApiHostAddress
    {
        get { return _webApiHostAddress; }
        set { _webApiHostAddress = value; }
    }

    [Description("The web API server host port.")]
    [Category("Web API")]
    [DisplayName("Web API host port")]
    [Browsable(true)]
    public int WebApiHostPort
    {
        get { return _webApiHostPort; }
        set
        {
            // Zero and negative ports are ignored and the previous port is kept, so the default of
            // 9000 survives a bad entry.
            if (value <= 0)
                return;

            _webApiHostPort = value;
        }
    }

    /// <summary>
    /// DefaultValue(true) makes XmlSerializer leave out the element when the value is true. On
    /// reading, the missing element leaves the field initializer's true in place, so the saved and
    /// loaded values agree.
    /// </summary>
    [Description("Enable the web API server.")]
    [Category("Web API")]
    [DisplayName("Enabled web API")]
    [Browsable(true)]
    [DefaultValue(true)]
    public bool WebApiEnabled
    {
        get { return _webApiEnabled; }
        set { _webApiEnabled = value; }
    }

    [Description("Path to the program that computes the strategy.")]
    [Category("Strategy")]
    [DisplayName("Strategy program path")]
    [Browsable(true)]
    public string ExternalStrategyExePath
    {
        get { return _externalStrategyExePath; }
        set { _externalStrategyExePath = value; }
    }

    [Description("Arguments needed by the program that computes the strategy.")]
    [Category("Strategy")]
    [DisplayName("Strategy program arguments")]
    [Browsable(true)]
    public string ExternalStrategyExeArgs
    {
        get { return _externalStrategyExeArgs; }
        set { _externalStrategyExeArgs = value; }
    }

    [Description("The strategy engine type to start.")]
    [Category("Strategy")]
    [DisplayName("Strategy engine type")]
    [Browsable(true)]
    [ReadOnly(false)]
    public StrategyEngineInstanceType StrategyEngineInstanceType
    {
        get { return _strategyEngineInstanceType; }
        set { _strategyEngineInstanceType = value; }
    }

    /// <summary>
    /// Each keyword property stores the raw text as entered. This class neither splits, trims nor
    /// validates it, and null is accepted.
    /// </summary>
    [Description("Keywords used to detect green flags in race messages. Separate keywords by a comma.")]
    [Category("Messages")]
    [DisplayName("Green keywords")]
    [Browsable(true)]
    public string GreenKeywords
    {
        get { return _greenKeywords; }
        set { _greenKeywords = value; }
    }

    [Description("Keywords used to detect yellow flags in race messages. Separate keywords by a comma.")]
    [Category("Messages")]
    [DisplayName("Yellow keywords")]
    [Browsable(true)]
    public string YellowKeywords
    {
        get { return _yellowKeywords; }
        set { _yellowKeywords = value; }
    }

    [Description("Keywords used to detect red flags in race messages. Separate keywords by a comma.")]
    [Category("Messages")]
    [DisplayName("Red keywords")]
    [Browsable(true)]
    public string RedKeywords
    {
        get { return _redKeywords; }
        set { _redKeywords = value; }
    }

    [Description("Keywords used to detect checkered flags in race messages. Separate keywords by a comma.")]
    [Category("Messages")]
    [DisplayName("Checkered keywords")]
    [Browsable(true)]
    public string CheckeredFlagKeywords
    {
        get { return _checkeredFlagKeywords; }
        set { _checkeredFlagKeywords = value; }
    }

    [Description("Keywords used to detect full course yellow flags in race messages. Separate keywords by a comma.")]
    [Category("Messages")]
    [DisplayName("FCY keywords")]
    [Browsable(true)]
    public string FcyKeywords
    {
        get { return _fcyKeywords; }
        set { _fcyKeywords = value; }
    }

    [Description("Keywords used to detect safety cars in race messages. Separate keywords by a comma.")]
    [Category("Messages")]
    [DisplayName("SC keywords")]
    [Browsable(true)]
    public string SafetyCarKeywords
    {
        get { return _safetyCarKeywords; }
        set { _safetyCarKeywords = value; }
    }

    [Description("Keywords used to detect and highlight specific cars in race messages. Separate keywords by a comma.")]
    [Category("Messages")]
    [DisplayName("Car highlight keywords")]
    [Browsable(true)]
    public string CarKeywords
    {
        get { return _carKeywords; }
        set { _carKeywords = value; }
    }

    [Description("Timing data export configuration.")]
    [Category("Export")]
    [DisplayName("Timing data export")]
    [Browsable(true)]
    public ExportTimingConfigs ExportTiming
    {
        get { return _exportTiming; }
        set { _exportTiming = value; }
    }

    [Description("The selected session will change automatically depending on the current session specified on the server.")]
    [Category("Misc")]
    [DisplayName("Follow current session")]
    [Browsable(true)]
    public bool FollowCurrentSession
    {
        get { return _followCurrentSession; }
        set { _followCurrentSession = value; }
    }

    [Description("The number of laps used to perform the moving average calculation.")]
    [Category("Calculation parameters")]
    [DisplayName("Moving average lap count")]
    [Browsable(true)]
    public int MovingAverageLapCount
    {
        get { return _movingAverageLapCount; }
        // Example: with the count at 5, setting 0 or -2 leaves 5, and setting 3 stores 3.
        set
        {
            // Zero or negative lap counts are silently ignored, so the count always stays at least
            // 1.
            if (value > 0)
                _movingAverageLapCount = value;
        }
    }

    [Description("Delta time in seconds applyed on a laptime which is used to determinate if we exclude or not the lap for the moving average calculation")]
    [Category("Calculation parameters")]
    [DisplayName("Moving average delta laptime (s)")]
    [Browsable(true)]
    public double MovingAverageDeltaLaptime
    {
        get { return _movingAverageDeltaLaptime; }
        // Example: with the delta at 100, setting -1 leaves 100, and setting 0 stores 0.
        set
        {
            // Negative deltas are ignored. Zero is accepted.
            if (value >= 0)
                _movingAverageDeltaLaptime = value;
        }
    }

    [Description("Activation of the Gps auto-search calculation.")]
    [Category("Reference GPS position")]
    [DisplayName("Enable GPS receiver")]
    [Browsable(true)]
    public bool IsGpsActive
    {
      get { return _isGpsActive; }
      set { _isGpsActive = value; }
    }

    [Description("Replace the car number with the driver short name.")]
    [Category("Misc")]
    [DisplayName("Use short name")]
    [Browsable(true)]
    public bool UseDriverShortName
    {
        get { return _useDriverShortName; }
        set { _useDriverShortName = value; }
    }

    /// <summary>
    /// Example: with a 100 s reference laptime and the default 1.05, gaps above 105 s are shown as
    /// laps.
    /// </summary>
    [Description("The gaps are shown as laps on the pitboard when they are greater than the reference laptime multiplied by this coef.")]
    [Category("Misc")]
    [DisplayName("Show gaps as laps coef")]
    [Browsable(true)]
    [Range(1.0, 10.0)]
    public double GapLapsCoef { get; set; } = 1.05;

    [Browsable(false)]
    public bool IsRibbonToolbarMinimized
    {
      get { return _isRibbonToolbarMinimized; }
      set { _isRibbonToolbarMinimized = value; }
    }

    /// <summary>
    /// Pit board values are saved with the settings but hidden from the grid. Their setters store
    /// any value, including negative numbers.
    /// </summary>
    [Browsable(false)]
    public long SecondToLastLapPitPoardPreset
    {
      get { return _secondToLastLapPitPoardPreset; }
      set { _secondToLastLapPitPoardPreset = value; }
    }

    [Browsable(false)]
    public long LastLapPitPoardPreset
    {
      get { return _lastLapPitPoardPreset; }
      set { _lastLapPitPoardPreset = value; }
    }

    [Browsable(false)]
    public long OtherLapsPitPoardPreset
    {
      get { return _otherLapsPitPoardPreset; }
      set { _otherLapsPitPoardPreset = value; }
    }

    /// <summary>
    /// Stored as entered; null until assigned.
    /// </summary>
    [Browsable(false)]
    public string PitPoardControlCarNumber
    {
      get { return _pitPoardControlCarNumber; }
      set { _pitPoardControlCarNumber = value; }
    }

    [Browsable(false)]
    public bool IsPitBoardAutoSelect
    {
      get { return _isPitBoardAutoSelect; }
      set { _isPitBoardAutoSelect = value; }
    }

    [Browsable(false)]
    public bool IsPitBoardAutoControl
    {
      get { return _isPitBoardAutoControl; }
      set { _isPitBoardAutoControl = value; }
    }

    [Browsable(false)]
    public bool IsPitBoardUseGps
    {
      get { return _isPitBoardUseGps; }
      set { _isPitBoardUseGps = value; }
    }

    [Browsable(false)]
    public double? PitBoardBrightness
    {
      get { return _pitBoardBrightness; }
      set { _pitBoardBrightness = value; }
    }

    [Browsable(false)]
    public int PitBoardDeployTrackDistance
    {
      get { return _pitBoardDeployTrackDistance; }
      set { _pitBoardDeployTrackDistance = value; }
    }

    [Browsable(false)]
    public int PitBoardRetractTrackDistance
    {
      get { return _pitBoardRetractTrackDistance; }
      set { _pitBoardRetractTrackDistance = value; }
    }

    [Browsable(false)]
    public bool IsPitBoardManualStintLapCountEnabled
    {
      get { return _isPitBoardManualStintLapCountEnabled; }
      set { _isPitBoardManualStintLapCountEnabled = value; }
    }

    [Browsable(false)]
    public int PitBoardStintLapCount
    {
      get { return _pitBoardStintLapCount; }
      set { _pitBoardStintLapCount = value; }
    }

    /// <summary>
    /// PitBoardType is declared before PitBoardConfig, so XmlSerializer writes and reads it first.
    /// When loading, this setter first builds a default config for the stored type, and the stored
    /// config then replaces it. A fresh instance already holds the enum's default value, so
    /// assigning that same value builds no config.
    /// </summary>
    [Description("The PitBoard type connected.")]
    [Category("PitBoard")]
    [DisplayName("PitBoard type")]
    [Browsable(true)]
    public PitBoardType PitBoardType
    {
      get { return _pitBoardType; }
      set
      {
        // Assigning the same type again keeps the current config. Changing the type always
        // replaces it with fresh defaults, so earlier settings for the old board are discarded.
        if (_pitBoardType != value)
        {
          // The new type is stored before the switch so the switch picks the config for it.
          _pitBoardType = value;

          switch (_pitBoardType)
          {
            case PitBoardType.SodaRacingEquipement:
              // The two concrete config types built here match the XmlInclude attributes on the
              // class, which let the serializer read the config back as its concrete type.
              _pitBoardConfig = new PitBoardSodaConfig();
              break;
            case PitBoardType.Caseliner:
              _pitBoardConfig = new PitBoardCaselinerConfig();
              break;
            // Types without a dedicated config class leave no pit board config.
            default:
              _pitBoardConfig = null;
              break;
          }
            
        }
      }
    }

    [Description("The PitBoard configuration.")]
    [Category("PitBoard")]
    [DisplayName("PitBoard config")]
    [Browsable(true)]
    public PitBoardConfig PitBoardConfig
    {
      get { return _pitBoardConfig; }
      // A deserializer or the property grid may set a config whose concrete type does not match
      // PitBoardType. No check is made here.
      set { _pitBoardConfig = value; }
    }

    /// <summary>
    /// Colour maps keyed by string, held in SerializableDictionary because XmlSerializer cannot
    /// handle a plain Dictionary. They may be set to null, and Clone then leaves the copy's maps
    /// null as well, replacing the empty ones the constructor made.
    /// </summary>
    [Browsable(false)]
    public SerializableDictionary<string, string> LocalCarColors { get; set; }
    [Browsable(false)]
    public SerializableDictionary<string, string> LocalClassColors { get; set; }

    /// <summary>
    /// Hidden from the grid but saved; null until assigned.
    /// </summary>
    [Browsable(false)]
    public string LastDisplayedChangeLogVersion
    {
        get { return _lastDisplayedChangeLogVersion; }
        set { _lastDisplayedChangeLogVersion = value; }
    }
    private string _lastDisplayedChangeLogVersion;

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Copies every field, including the private ones, so the copy does not depend on setter
    /// validation. Nested configs and the colour dictionaries are cloned, not shared.
    /// </summary>
    public object Clone()
    {
        // The object initializer may assign private fields because it runs inside this class.
        // Setters such as PitBoardType are therefore bypassed, and the copied config is not
        // swapped for defaults. string.Clone returns the same instance, which is harmless because
        // strings are immutable. The nullable brightness and the other value-type fields are
        // copied by value.
        return new LorroRixClientConfig()
        {            
            _vlcLibDirectory = _vlcLibDirectory,

            _currentEventId = _currentEventId,
            _currentSessionId = _currentSessionId,
            _replayerConfig = _replayerConfig?.Clone() as ReplayerConfig,
          
            _webApiHostAddress = _webApiHostAddress,
            _webApiHostPort = _webApiHostPort,
            _webApiEnabled = _webApiEnabled,

            _externalStrategyExePath = _externalStrategyExePath,
            _externalStrategyExeArgs = _externalStrategyExeArgs,

            _strategyEngineInstanceType = _strategyEngineInstanceType,

            _greenKeywords = _greenKeywords?.Clone() as string,
            _yellowKeywords = _yellowKeywords?.Clone() as string,
            _redKeywords = _redKeywords?.Clone() as string,
            _checkeredFlagKeywords = _checkeredFlagKeywords?.Clone() as string,
            _fcyKeywords = _fcyKeywords?.Clone() as string,
            _safetyCarKeywords = _safetyCarKeywords?.Clone() as string,
            _carKeywords = _carKeywords?.Clone() as string,
           
            _exportTiming = _exportTiming?.Clone() as ExportTimingConfigs ?? new ExportTimingConfigs(),

            _followCurrentSession = _followCurrentSession,
            _movingAverageLapCount = _movingAverageLapCount,
            _movingAverageDeltaLaptime = _movingAverageDeltaLaptime,

            _isRibbonToolbarMinimized = _isRibbonToolbarMinimized,
            _isGpsActive = _isGpsActive,
            _useDriverShortName = _useDriverShortName,

            _secondToLastLapPitPoardPreset = _secondToLastLapPitPoardPreset,
            _lastLapPitPoardPreset = _lastLapPitPoardPreset,
            _otherLapsPitPoardPreset = _otherLapsPitPoardPreset,
            
            _pitPoardControlCarNumber = _pitPoardControlCarNumber?.Clone() as string,
            _isPitBoardAutoSelect = _isPitBoardAutoSelect,
            _isPitBoardAutoControl = _isPitBoardAutoControl,
            _isPitBoardUseGps = _isPitBoardUseGps,
            _pitBoardBrightness = _pitBoardBrightness,
            _pitBoardDeployTrackDistance = _pitBoardDeployTrackDistance,
            _pitBoardRetractTrackDistance = _pitBoardRetractTrackDistance,
            _isPitBoardManualStintLapCountEnabled = _isPitBoardManualStintLapCountEnabled,
            _pitBoardStintLapCount = _pitBoardStintLapCount,

            _pitBoardType = _pitBoardType,
            _pitBoardConfig = (PitBoardConfig)_pitBoardConfig?.Clone(),

            LocalCarColors = LocalCarColors?.Clone() as SerializableDictionary<string, string>,
            LocalClassColors = LocalClassColors?.Clone() as SerializableDictionary<string, string>,

          GapLapsCoef = GapLapsCoef,

          _lastDisplayedChangeLogVersion = _lastDisplayedChangeLogVersion,
        };
    }

    #endregion

    /// <summary>Port of the external strategy engine.</summary>
    public int StrategyEnginePort { get; set; }
}
