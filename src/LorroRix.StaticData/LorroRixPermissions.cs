/*
 * Names each permission as an enum value. No member sets a number, so values count up from 0 in
 * member order: CanStartClientServer is 0 and CanAccessTimingAnalysis is 1.
 */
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
        CanUseExtrapolation,
        // Permissions the license levels grant and the services check.
        AudioToTextRahmen,
        /// <summary>
        /// Values carry on after AudioToTextRahmen, which is 11, so CanUseAudioPlayer is 12.
        /// </summary>
        CanUseAudioPlayer,
        ControlStreaming,
        Core_RemotingMode,
        DataBaseAccessConfig,
        /// <summary>
        /// Extrapolation is 16 and CanUseExtrapolation is 10. Similar names are still distinct
        /// values, as with GhostCar and CanUseGhostCar.
        /// </summary>
        Extrapolation,
        GhostCar,
        Guest,
        InstantSpeed,
        LAP_EXTRAPOLATION,
        LocalViewMediaControlVideoStream,
        LorroRix_WebApi,
        Multigps,
        PagesBundle,
        PitBoard,
        RCCamera,
        RCCameraRecord,
        RCCircuitPlanning,
        RCDemo,
        RCGps,
        RCHeatmapWithZones,
        RCMicrophone,
        RCMicrophoneRecord,
        RCTimesheetPlus,
        RCWRXFeature,
        RCWheelBasedSystem,
        ReadRaceItems,
        RecordVideoAccessConfig,
        RemoteViewMediaControlVideoStream,
        StintGraph,
        TrackMap,
        VideoStreaming,
        ViewTextMessages,
        WebApi,
        Wpf_ExternalStrategyEngine,
        /// <summary>
        /// As the last of 47 members, Wpf_StrategyEngine holds the highest value, 46.
        /// </summary>
        Wpf_StrategyEngine
    }
}
