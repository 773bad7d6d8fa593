using LorroRix.StaticData;

namespace LorroRix.StaticData
{
    /// <summary>
    /// Implicit numbers follow the order of the members, so add new permissions only at the end.
    /// </summary>
    public enum LorroRixPermissions
    {
        CanStartClientServer,
        CanAccessTimingAnalysis,
        CanAccessSpeedAnalysis,
        CanRecordVideo,
        CanRecordAudio,
        CanAccessWebApi,
        CanAccessCustomViews,
        CanUseGhostCar,
        CanDisplayMap,
        CanUseSpeechToText,
        CanUseExtrapolation
    }
}
