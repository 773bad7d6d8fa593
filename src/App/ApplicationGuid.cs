/*
 * Gathers the string keys the client uses to name itself and to register and resolve its model,
 * Web API host and views. Most view names are aliases of MvpLabelView or LabelView constants, so
 * both sides of a registration share one spelling; the others are literals defined here. Being
 * const, each value is copied into any assembly that reads it when that assembly is compiled, so a
 * changed value reaches only the callers that are rebuilt.
 */
using Atom.Mvp;
using LorroRix.Client.StaticData;

namespace App;

/// <summary>
/// Identifiers of the client application and the names it registers its components and views
/// under. Each name is the one its resolver asks for: the framework names (MvpLabelComponent,
/// MvpLabelView, AppStarter's "Connect") and the client view names (LabelView).
/// </summary>
public static class ApplicationGuid
{
    /// <summary>
    /// Manufacturer.SecurityString below is defined from this value, so renaming the identifier
    /// changes that string as well.
    /// </summary>
    public const string AppGuidString = "LorroRix.Client";
    public const string ApplicationName = "LorroRix Client";
    public const string ApplicationDarkTheme = "LorroRixDark";

    /// <summary>
    /// Aliases the framework's model key instead of copying its text, so a change there carries
    /// over once this assembly is rebuilt.
    /// </summary>
    public const string AppModel = MvpLabelComponent.Model;
    /// <summary>
    /// A literal, unlike most names here: registration and lookup of the Web API host match only
    /// while both use this exact text.
    /// </summary>
    public const string AppWebApiHost = "WebApiHost";

    /// <summary>
    /// The framework view names start here, each an alias of an MvpLabelView member.
    /// </summary>
    public const string AppMainViewName = MvpLabelView.Main;
    public const string AppSplashScreenViewName = MvpLabelView.SplashScreen;
    public const string AppLoadingScreenViewName = MvpLabelView.Loading;
    public const string AppAboutViewName = MvpLabelView.About;
    public const string AppErrorLogViewName = MvpLabelView.Log;
    public const string AppNotificationViewName = MvpLabelView.Notifications;
    public const string AppClientConfigViewName = MvpLabelView.ConfigEditor;
    public const string AppClientConnectedViewName = MvpLabelView.ClientConnected;
    public const string AppChangeLogViewName = MvpLabelView.ChangeLog;
    /// <summary>
    /// The only literal among the view names: editing it breaks the match with whatever asks for
    /// this name, since no shared constant carries the change.
    /// </summary>
    public const string AppConnectionViewName = "Connect";

    /// <summary>
    /// Every name from here on aliases a LabelView member. The constant names do not always follow
    /// their targets (AppLapGridViewName gives ViewGridLaps, AppTextMessagesViewName gives
    /// ViewRaceMessages), so match a view by the right-hand side.
    /// </summary>
    public const string AppSeLogViewName = LabelView.ViewStrategyEngineLogs;
    public const string AppEditEventViewName = LabelView.EditEvent;
    public const string AppEditSessionViewName = LabelView.EditSession;
    public const string AppCurrentInfoViewName = LabelView.ViewCurrentInfo;
    public const string AppEditDataStreamConfigViewName = LabelView.EditDataStreamConfig;
    public const string AppLeaderboardViewName = LabelView.ViewLeaderBoard;
    public const string AppReplayerLogsViewName = LabelView.ViewReplayerLogs;
    public const string AppLiveGapsViewName = LabelView.ViewLiveGaps;
    public const string AppEditCarViewName = LabelView.ViewEditCar;
    public const string AppEditTrackViewName = LabelView.ViewEditTrack;
    public const string AppLiveTrackViewName = LabelView.ViewLiveTrack;
    public const string AppVideoPlayerViewName = LabelView.ViewVideoPlayer;
    public const string AppLapGridViewName = LabelView.ViewGridLaps;
    public const string AppStintGridViewName = LabelView.ViewGridStints;
    public const string AppDrivingTimesViewName = LabelView.ViewGridDrivingTimes;
    public const string AppImportTimingReportViewName = LabelView.ViewImportTimingReport;
    public const string AppLaptimeGraphViewName = LabelView.ViewLaptimeGraph;
    public const string AppGapGraphViewName = LabelView.ViewGapGraph;
    public const string AppTextMessagesViewName = LabelView.ViewRaceMessages;
    public const string AppCustomViewViewName = LabelView.ViewCustomView;
    public const string AppEditServerConfigViewName = LabelView.ViewEditServerConfig;
    public const string AppInstantSpeedCompareViewName = LabelView.ViewInstantSpeedCompare;
    public const string AppSelectInstantSpeedCarsViewName = LabelView.ViewSelectInstantSpeedCars;
    public const string AppEditGpsPositionViewName = LabelView.ViewEditGpsPosition;
    public const string AppAudioPlayerViewName = LabelView.ViewAudioPlayer;
    public const string AppSelectEventToImportViewName = LabelView.ViewLoadEventsFromFile;
    public const string AppTryReconnectViewName = LabelView.ViewTryReconnect;
    public const string AppLapDetailViewName = LabelView.ViewLapDetail;
    public const string AppTrajectoryViewName = LabelView.ViewTrajectory;
    public const string AppSchedulerViewName = LabelView.ViewScheduler;
    public const string AppEditSchedulerOptionsViewName = LabelView.ViewEditSchedulerOptions;
    /// <summary>
    /// Differs by one letter from AppTextMessagesViewName but points to another member:
    /// ViewTextMessages here, ViewRaceMessages there.
    /// </summary>
    public const string AppTextMessageViewName = LabelView.ViewTextMessages;
    public const string AppEditTextMessageViewName = LabelView.ViewEditTextMessage;
    public const string AppEditClassViewName = LabelView.ViewEditClass;
    public const string AppSpeedExportViewName = LabelView.ViewExportSpeed;
    public const string AppRaceItemsViewName = LabelView.ViewRaceItems;
    public const string AppStintGraphViewName = LabelView.ViewStintGraph;
    public const string AppFtpBrowserViewName = LabelView.FtpBrowser;
    public const string AppMediaControlViewName = LabelView.ViewMediaControl;
    public const string AppPitBoardViewName = LabelView.ViewPitBoard;
    public const string AppEditPitBoardViewName = LabelView.ViewEditPitBoard;
    public const string AppEditLapViewName = LabelView.ViewEditLap;
    public const string AppReportingViewName = LabelView.ViewReporting;
    public const string AppGenerateReportViewName = LabelView.ViewGenerateReport;
    public const string AppRaceStatisticsViewName = LabelView.ViewRaceStatistics;
}

/// <summary>
/// Maker of the application: names its data folder. The security string is the plain application
/// identifier handed to the licence check, which holds no key.
/// </summary>
public static class Manufacturer
{
    /// <summary>
    /// Its own literal, separate from AppGuidString, so a change to one leaves the other as it is.
    /// </summary>
    public const string name = "LorroRix";
    /// <summary>
    /// Defined from AppGuidString rather than repeated, so the two always hold the same text.
    /// </summary>
    public const string SecurityString = ApplicationGuid.AppGuidString;
}
