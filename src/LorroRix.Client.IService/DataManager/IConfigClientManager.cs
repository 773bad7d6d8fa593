/*
 * Declares the client configuration as both an IDataManager and an IDataManagerXml of
 * LorroRixClientConfig, with a settable file path. Typed properties cover the current event and
 * session, pit board, web API, moving average, replayer, GPS and strategy engine settings.
 * GapLapsCoef, VlcLibDirectory and the two colour maps are get-only, and every other property is
 * read-write.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IConfigClientManager : IDataManager<LorroRixClientConfig>, IDataManagerXml<LorroRixClientConfig>
{
    long CurrentEventId { get; set; }
    long CurrentSessionId { get; set; }
    string ExternalStrategyExeArgs { get; set; }
    string ExternalStrategyExePath { get; set; }
    string FilePath { get; set; }
    bool FollowCurrentSession { get; set; }
    double GapLapsCoef { get; }
    bool IsGpsActive { get; set; }
    bool IsPitBoardAutoControl { get; set; }
    bool IsPitBoardAutoSelect { get; set; }
    bool IsPitBoardManualStintLapCountEnabled { get; set; }
    bool IsPitBoardUseGps { get; set; }
    bool IsRibbonToolbarMinimized { get; set; }
    long LastLapPitPoardPreset { get; set; }
    /// <summary>
    /// Exposed without a setter, like LocalClassColors, so the map itself cannot be replaced
    /// through this interface.
    /// </summary>
    SerializableDictionary<string, string> LocalCarColors { get; }
    SerializableDictionary<string, string> LocalClassColors { get; }
    double MovingAverageDeltaLaptime { get; set; }
    int MovingAverageLapCount { get; set; }
    long OtherLapsPitPoardPreset { get; set; }
    /// <summary>
    /// Nullable, so having no brightness value is a state distinct from zero.
    /// </summary>
    double? PitBoardBrightness { get; set; }
    int PitBoardDeployTrackDistance { get; set; }
    int PitBoardRetractTrackDistance { get; set; }
    System.Drawing.Size PitBoardSize { get; set; }
    int PitBoardStintLapCount { get; set; }
    string PitPoardControlCarNumber { get; set; }
    ReplayerConfig ReplayerConfig { get; set; }
    long SecondToLastLapPitPoardPreset { get; set; }
    StrategyEngineInstanceType StrategyEngineInstanceType { get; set; }
    bool UseDriverShortName { get; set; }
    string VlcLibDirectory { get; }
    bool WebApiEnabled { get; set; }
    string WebApiHostAddress { get; set; }
    int WebApiHostPort { get; set; }
}
