/*
 * Bootstraps the WPF client on top of AppBaseWpf. The constructor fills the application
 * descriptor, makes shutdown explicit and hooks a global dispatcher exception handler. InitIoc
 * registers the client model, the gRPC plumbing, the domain services and the strategy-engine
 * proxies in the Castle Windsor kernel. Unless unit test mode is on, it then maps each view name
 * to a presenter, view and view-interface triple. AutoConnectWithArgs reads connection parameters
 * from MvpArgs and connects the RPC client through singletons registered in InitIoc, so it depends
 * on InitIoc having run first. The remaining overrides set the DevExpress theme, show and close
 * the splash screen, and fill the open source credits list.
 */
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Castle.Core;
using Castle.MicroKernel.Registration;
using DevExpress.Xpf.Core;
using NLog;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.Service;
using LorroRix.Client.ModelMetier.Service.Grpc;
using LorroRix.Client.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.StrategyEngine.ISe.Proxy;
using LorroRix.Client.StaticData;
using LorroRix.Client.View;
using LorroRix.Client.View.Helpers;
using System;
using System.Windows;
using System.Windows.Threading;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.Client.WebApi;
using LorroRix.Client.WebApi.Controllers;
using Atom.Core.Listener;
using Atom.Core.Proxy;
using Atom.Mvp.WebApi;
using Atom.Network.Grpc.Client;
using Atom.Network.Rpc;
using LorroRix.Client.Report;
using Atom.Network.Communication.Rpc;

namespace App;

/// <summary>
/// Logique d'interaction pour App.xaml
/// </summary>
public sealed partial class MainApplication : AppBaseWpf
{
    /// <summary>
    /// Sets the descriptor, the shutdown mode and the global exception hook. None of it touches the
    /// kernel, which is first used in InitIoc.
    /// </summary>
    public MainApplication()
    {
        // Fills Infos. Identity and security strings come from ApplicationGuid and Manufacturer.
        // The flags turn on views, the splash screen, client-server operation, single-instance
        // mode and each license kind.
        Infos = new AppData
        {
            AppId = ApplicationGuid.AppGuidString,
            DisplayViews = true,
            IsSplashScreen = true,
            IsClientServer = true,
            SingleInstance = true,
            Name = ApplicationGuid.ApplicationName,
            Manufacturer = Manufacturer.name,
            SecurityString = Manufacturer.SecurityString,
            FingerprintLicenseEnabled = true,
            CloudLicenseEnabled = true,
            OfflineLicenseEnabled = true,
            TrialLicenseEnabled = true,
            StarterLicenseAllowed = true,
            AppReleaseDate = new DateTime(2026, 9, 9),
        };
        // With OnExplicitShutdown, WPF does not end the process when windows close. The process
        // only ends when Shutdown is called explicitly.
        ShutdownMode = ShutdownMode.OnExplicitShutdown;
        // Every exception that escapes a handler on the dispatcher thread goes to
        // HandleGlobalException, which marks it handled. Exceptions on other threads do not pass
        // through this event.
        DispatcherUnhandledException += HandleGlobalException;
    }

    /// <summary>
    /// Registration order matters where components refer to each other by name. The model is
    /// registered under AppModel before the two factories that resolve that name. Services are
    /// registered before any view, so presenters built later can resolve them.
    /// </summary>
    public override void InitIoc()
    {
        // Reads Kernel and discards the value, so only the getter's own evaluation has an effect.
        // This happens before the listener lookup and the first registration.
        _ = Kernel;

        // The listener comes from the MvpKernel singleton, not from Kernel, and is looked up by
        // the MvpLabelComponent.Listener name. The property pattern skips the block when the
        // resolve yields null.
        if (MvpKernel.GetInstance().Kernel.Resolve<IServiceListening>(MvpLabelComponent.Listener) is { } serviceListening)
        {
            // The predicate returns true for any name, so ShouldFilter answers yes for every name
            // it is asked about.
            serviceListening.ShouldFilter = (name) => true;
        };

        // Initialize protobuf types
        KnownTypeListGenerated.InitializeProtobufTypes();

        RegisterTypeService.InitializeTypes();

        // This component is named AppModel. The two factories below resolve that same Model.
        Kernel.Register(Component.For(typeof(Model)).ImplementedBy(typeof(LorroRixClientModel)).Named(ApplicationGuid.AppModel).LifeStyle.Is(LifestyleType.Singleton));
        // Being a singleton, the factory runs at most once per service.
        Kernel.Register(Component.For(typeof(LorroRixClientModel)).UsingFactoryMethod(k => (LorroRixClientModel)k.Resolve(ApplicationGuid.AppModel, typeof(Model))).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(ILorroRixClientModel)).UsingFactoryMethod(k => (LorroRixClientModel)k.Resolve(ApplicationGuid.AppModel, typeof(Model))).LifeStyle.Is(LifestyleType.Singleton));
        // The Web API host is named as well, so it can be resolved by the AppWebApiHost name or by
        // the WebApiHost type, and both give the same singleton.
        Kernel.Register(Component.For(typeof(WebApiHost)).ImplementedBy(typeof(LorroRixWebApiHost)).Named(ApplicationGuid.AppWebApiHost).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceClientConfig)).ImplementedBy(typeof(ServiceClientConfig)).LifeStyle.Is(LifestyleType.Singleton));
        // The concrete GrpcClientChannelManager is its own service key, so consumers ask for the
        // class itself rather than an interface.
        Kernel.Register(Component.For(typeof(GrpcClientChannelManager)).ImplementedBy(typeof(GrpcClientChannelManager)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(GrpcClientConfigurationBase)).ImplementedBy(typeof(LorroRixGrpcClientConfiguration)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(ClientMessageHandlerBase)).ImplementedBy(typeof(LorroRixClientMessageHandler)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(ClientAuthentificationBase)).ImplementedBy(typeof(LorroRixClientAuthentication)).LifeStyle.Is(LifestyleType.Singleton));
        // AutoConnectWithArgs resolves this client and the server initializer below. Both are
        // singletons, so the mode and connection set there are seen by every other consumer of the
        // same instances.
        Kernel.Register(Component.For(typeof(IServiceRpcClient)).ImplementedBy(typeof(ServiceGrpcDuplexClient)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceInitalizeServer)).ImplementedBy(typeof(ServiceInitalizeServer)).LifeStyle.Is(LifestyleType.Singleton));
        // The local gRPC client factory is named IGrpcClientFactoryLocal, so code that resolves by
        // that name always gets this implementation.
        Kernel.Register(
            Component.For(typeof(IGrpcClientFactory)).ImplementedBy(typeof(LorroRixClientFactoryLocal))
            .Named(LorroRix.StaticData.LabelComponant.IGrpcClientFactoryLocal).LifeStyle.Is(LifestyleType.Singleton).IsDefault()
        );

        // The remote factory shares the IGrpcClientFactory service with the local one and is told
        // apart by the IGrpcClientFactoryRemote name.
        Kernel.Register(
            Component.For(typeof(IGrpcClientFactory)).ImplementedBy(typeof(GrpcClientFactory))
            .Named(LorroRix.StaticData.LabelComponant.IGrpcClientFactoryRemote).LifeStyle.Is(LifestyleType.Singleton).IsDefault()
        );

        // Every domain service from here through IServiceReport is a singleton. One instance per
        // interface is built on first resolve and then shared by all consumers, so any state it
        // holds is global to the client.
        Kernel.Register(Component.For(typeof(IServiceEventSession)).ImplementedBy(typeof(ServiceEventSession)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceContextSelector)).ImplementedBy(typeof(ServiceContextSelector)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceTrack)).ImplementedBy(typeof(ServiceTrack)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceDataStream)).ImplementedBy(typeof(ServiceDataStream)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceCarDriver)).ImplementedBy(typeof(ServiceCarDriver)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceRaceStatistics)).ImplementedBy(typeof(ServiceRaceStatistics)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceTimes)).ImplementedBy(typeof(ServiceTimes)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceRaceItem)).ImplementedBy(typeof(ServiceRaceItem)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceRaceMessage)).ImplementedBy(typeof(ServiceRaceMessage)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceRaceTime)).ImplementedBy(typeof(ServiceRaceTime)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceReplayerLogs)).ImplementedBy(typeof(ServiceReplayerLogs)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceCalculation)).ImplementedBy(typeof(ServiceCalculation)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceRaceParameters)).ImplementedBy(typeof(ServiceRaceParameters)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceCalculationPosition)).ImplementedBy(typeof(ServiceCalculationPosition)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceInstantSpeed)).ImplementedBy(typeof(ServiceInstantSpeed)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceInstantGap)).ImplementedBy(typeof(ServiceInstantGap)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceTimingReport)).ImplementedBy(typeof(ServiceTimingReport)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceWebApi)).ImplementedBy(typeof(ServiceWebApi)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceCustomFieldValue)).ImplementedBy(typeof(ServiceCustomFieldValue)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceCustomView)).ImplementedBy(typeof(ServiceCustomView)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceExportTiming)).ImplementedBy(typeof(ServiceExportTiming)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceGps)).ImplementedBy(typeof(ServiceGps)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceGpsLivePosition)).ImplementedBy(typeof(ServiceGpsLivePosition)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceVideoStream)).ImplementedBy(typeof(ServiceVideoStream)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceServerConfig)).ImplementedBy(typeof(ServiceServerConfig)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceCarSelection)).ImplementedBy(typeof(ServiceCarSelection)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceTextMessage)).ImplementedBy(typeof(ServiceTextMessage)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceMediaRecord)).ImplementedBy(typeof(ServiceMediaRecord)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceClass)).ImplementedBy(typeof(ServiceClass)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceStrategyEngine)).ImplementedBy(typeof(ServiceStrategyEngine)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServicePitBoard)).ImplementedBy(typeof(ServicePitBoard)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceExcelAddin)).ImplementedBy(typeof(ServiceExcelAddin)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceDataSourceBuilder)).ImplementedBy(typeof(ServiceDataSourceBuilder)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceStint)).ImplementedBy(typeof(ServiceStint)).LifeStyle.Is(LifestyleType.Singleton));
        Kernel.Register(Component.For(typeof(IServiceReport)).ImplementedBy(typeof(ServiceReport)).LifeStyle.Is(LifestyleType.Singleton));
        // The strategy-engine proxies are Transient, unlike the services above. Each resolve
        // builds a new controller, so no state is shared between callers through these proxies.
        Kernel.Register(Component.For(typeof(ISeEventProxy)).ImplementedBy(typeof(EventController)).LifeStyle.Is(LifestyleType.Transient));
        Kernel.Register(Component.For(typeof(ISeSessionProxy)).ImplementedBy(typeof(SessionController)).LifeStyle.Is(LifestyleType.Transient));
        Kernel.Register(Component.For(typeof(ISeTrackProxy)).ImplementedBy(typeof(TrackController)).LifeStyle.Is(LifestyleType.Transient));
        Kernel.Register(Component.For(typeof(ISeCarsProxy)).ImplementedBy(typeof(CarsController)).LifeStyle.Is(LifestyleType.Transient));
        Kernel.Register(Component.For(typeof(ISeLapsProxy)).ImplementedBy(typeof(LapsController)).LifeStyle.Is(LifestyleType.Transient));
        Kernel.Register(Component.For(typeof(ISeCustomFieldsProxy)).ImplementedBy(typeof(CustomFieldController)).LifeStyle.Is(LifestyleType.Transient));
        Kernel.Register(Component.For(typeof(ISeCustomValuesProxy)).ImplementedBy(typeof(CustomValueController)).LifeStyle.Is(LifestyleType.Transient));
        Kernel.Register(Component.For(typeof(ISeCustomViewsProxy)).ImplementedBy(typeof(CustomViewController)).LifeStyle.Is(LifestyleType.Transient));

        // In unit test mode the model, services and proxies are still registered, but no view is
        // mapped. Tests can then resolve services without any WPF window types being registered.
        if (IsUnitTestMode)
        {
            return;
        }

        // Each RegisterView call ties a view name to a presenter type, a view type and the view
        // interface the presenter talks to. The main view is registered first, under
        // AppMainViewName.
        ViewManager.RegisterView(ApplicationGuid.AppMainViewName, typeof(PresenterMain), typeof(ViewMain), typeof(IViewMain));
        // The splash, loading, about, error log and notification screens use presenters and views
        // from the Atom.Mvp.Wpf.Views library rather than client classes.
        ViewManager.RegisterView(ApplicationGuid.AppSplashScreenViewName, typeof(Atom.Mvp.Wpf.Views.PresenterSplashScreen), typeof(Atom.Mvp.Wpf.Views.ViewSplashScreen), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewSplashScreen));
        ViewManager.RegisterView(ApplicationGuid.AppLoadingScreenViewName, typeof(Atom.Mvp.Wpf.Views.PresenterLoadingScreen), typeof(Atom.Mvp.Wpf.Views.ViewLoadingScreen), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewLoadingScreen));
        ViewManager.RegisterView(ApplicationGuid.AppAboutViewName, typeof(Atom.Mvp.Wpf.Views.PresenterAbout), typeof(Atom.Mvp.Wpf.Views.ViewAbout), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewAbout));
        ViewManager.RegisterView(ApplicationGuid.AppErrorLogViewName, typeof(Atom.Mvp.Wpf.Views.PresenterLog), typeof(Atom.Mvp.Wpf.Views.ViewLog), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewLog));
        // The strategy-engine log reuses the generic ViewLog and IViewLog with its own presenter.
        // The same view class therefore shows two log sources, chosen by the presenter paired with
        // each name.
        ViewManager.RegisterView(ApplicationGuid.AppSeLogViewName, typeof(PresenterStrategyEngineLogs), typeof(Atom.Mvp.Wpf.Views.ViewLog), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewLog));
        ViewManager.RegisterView(ApplicationGuid.AppNotificationViewName, typeof(Atom.Mvp.Wpf.Views.PresenterNotification), typeof(Atom.Mvp.Wpf.Views.ViewNotification), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewNotification));
        ViewManager.RegisterView(ApplicationGuid.AppConnectionViewName, typeof(PresenterConnection), typeof(ViewConnection), typeof(IViewConnection));
        ViewManager.RegisterView(ApplicationGuid.AppClientConfigViewName, typeof(PresenterConfigClient), typeof(ViewClientConfig), typeof(IViewClientConfig));
        ViewManager.RegisterView(ApplicationGuid.AppClientConnectedViewName, typeof(PresenterClientConnected), typeof(ViewClientConnected), typeof(IViewClientConnected));
        ViewManager.RegisterView(ApplicationGuid.AppEditEventViewName, typeof(PresenterEditEvent), typeof(ViewEditEvent), typeof(IViewEditEvent));
        ViewManager.RegisterView(ApplicationGuid.AppEditSessionViewName, typeof(PresenterEditSession), typeof(ViewEditSession), typeof(IViewEditSession));
        ViewManager.RegisterView(ApplicationGuid.AppCurrentInfoViewName, typeof(PresenterCurrentInfo), typeof(ViewCurrentInfo), typeof(IViewCurrentInfo));
        ViewManager.RegisterView(ApplicationGuid.AppEditDataStreamConfigViewName, typeof(PresenterEditDataStreamConfig), typeof(ViewEditDataStreamConfig), typeof(IViewEditDataStreamConfig));
        ViewManager.RegisterView(ApplicationGuid.AppLeaderboardViewName, typeof(PresenterLeaderBoard), typeof(ViewLeaderBoard), typeof(IViewLeaderBoard));
        ViewManager.RegisterView(ApplicationGuid.AppReplayerLogsViewName, typeof(PresenterReplayerLogs), typeof(ViewReplayerLogs), typeof(IViewReplayerLogs));
        ViewManager.RegisterView(ApplicationGuid.AppLiveGapsViewName, typeof(PresenterLiveGaps), typeof(ViewLiveGaps), typeof(IViewLiveGaps));
        ViewManager.RegisterView(ApplicationGuid.AppEditCarViewName, typeof(PresenterEditCar), typeof(ViewEditCar), typeof(IViewEditCar));
        ViewManager.RegisterView(ApplicationGuid.AppEditTrackViewName, typeof(PresenterEditTrack), typeof(ViewEditTrack), typeof(IViewEditTrack));
        ViewManager.RegisterView(ApplicationGuid.AppLiveTrackViewName, typeof(PresenterLiveTrack), typeof(ViewLiveTrack), typeof(IViewLiveTrack));
        ViewManager.RegisterView(ApplicationGuid.AppVideoPlayerViewName, typeof(PresenterVideoPlayer), typeof(ViewVideoPlayer), typeof(IViewVideoPlayer));
        ViewManager.RegisterView(ApplicationGuid.AppLapGridViewName, typeof(PresenterGridLaps), typeof(ViewGridLaps), typeof(IViewGridLaps));
        ViewManager.RegisterView(ApplicationGuid.AppStintGridViewName, typeof(PresenterGridStints), typeof(ViewGridStints), typeof(IViewGridStints));
        ViewManager.RegisterView(ApplicationGuid.AppDrivingTimesViewName, typeof(PresenterDrivingTimes), typeof(ViewDrivingTimes), typeof(IViewDrivingTimes));
        ViewManager.RegisterView(ApplicationGuid.AppImportTimingReportViewName, typeof(PresenterImportTimingReport), typeof(ViewImportTimingReport), typeof(IViewImportTimingReport));
        ViewManager.RegisterView(ApplicationGuid.AppLaptimeGraphViewName, typeof(PresenterLaptimeGraph), typeof(ViewLaptimeGraph), typeof(IViewLaptimeGraph));
        ViewManager.RegisterView(ApplicationGuid.AppGapGraphViewName, typeof(PresenterGapGraph), typeof(ViewGapGraph), typeof(IViewGapGraph));
        ViewManager.RegisterView(ApplicationGuid.AppTextMessagesViewName, typeof(PresenterRaceMessages), typeof(ViewRaceMessages), typeof(IViewRaceMessages));
        ViewManager.RegisterView(ApplicationGuid.AppCustomViewViewName, typeof(PresenterCustomView), typeof(ViewCustomView), typeof(IViewCustomView));
        ViewManager.RegisterView(ApplicationGuid.AppEditServerConfigViewName, typeof(PresenterEditServerConfig), typeof(ViewEditServerConfig), typeof(IViewEditServerConfig));
        ViewManager.RegisterView(ApplicationGuid.AppInstantSpeedCompareViewName, typeof(PresenterInstantSpeedCompare), typeof(ViewInstantSpeedCompare), typeof(IViewInstantSpeedCompare));
        ViewManager.RegisterView(ApplicationGuid.AppSelectInstantSpeedCarsViewName, typeof(PresenterSelectInstantSpeedCars), typeof(ViewSelectInstantSpeedCars), typeof(IViewSelectInstantSpeedCars));
        ViewManager.RegisterView(ApplicationGuid.AppEditGpsPositionViewName, typeof(PresenterEditGpsPosition), typeof(ViewEditGpsPosition), typeof(IViewEditGpsPosition));
        ViewManager.RegisterView(ApplicationGuid.AppAudioPlayerViewName, typeof(PresenterAudioPlayer), typeof(ViewAudioPlayer), typeof(IViewAudioPlayer));
        ViewManager.RegisterView(ApplicationGuid.AppSelectEventToImportViewName, typeof(PresenterSelectEventToImport), typeof(ViewSelectEventToImport), typeof(IViewSelectEventToImport));
        ViewManager.RegisterView(ApplicationGuid.AppTryReconnectViewName, typeof(PresenterTryReconnect), typeof(ViewTryReconnect), typeof(IViewTryReconnect));
        ViewManager.RegisterView(ApplicationGuid.AppLapDetailViewName, typeof(PresenterLapDetail), typeof(ViewLapDetail), typeof(IViewLapDetail));
        ViewManager.RegisterView(ApplicationGuid.AppTrajectoryViewName, typeof(PresenterTrajectory), typeof(ViewTrajectory), typeof(IViewTrajectory));
        ViewManager.RegisterView(ApplicationGuid.AppSchedulerViewName, typeof(PresenterScheduler), typeof(ViewScheduler), typeof(IViewScheduler));
        ViewManager.RegisterView(ApplicationGuid.AppEditSchedulerOptionsViewName, typeof(PresenterEditSchedulerOptions), typeof(ViewEditSchedulerOptions), typeof(IViewEditSchedulerOptions));
        ViewManager.RegisterView(ApplicationGuid.AppTextMessageViewName, typeof(PresenterTextMessages), typeof(ViewTextMessages), typeof(IViewTextMessages));
        ViewManager.RegisterView(ApplicationGuid.AppEditTextMessageViewName, typeof(PresenterEditTextMessage), typeof(ViewEditTextMessage), typeof(IViewEditTextMessage));
        ViewManager.RegisterView(ApplicationGuid.AppEditClassViewName, typeof(PresenterEditClass), typeof(ViewEditClass), typeof(IViewEditClass));
        ViewManager.RegisterView(ApplicationGuid.AppSpeedExportViewName, typeof(PresenterExportSpeed), typeof(ViewExportSpeed), typeof(IViewExportSpeed));
        ViewManager.RegisterView(ApplicationGuid.AppRaceItemsViewName, typeof(PresenterRaceItems), typeof(ViewRaceItems), typeof(IViewRaceItems));
        ViewManager.RegisterView(ApplicationGuid.AppStintGraphViewName, typeof(PresenterStintGraph), typeof(ViewStintGraph), typeof(IViewStintGraph));
        ViewManager.RegisterView(ApplicationGuid.AppFtpBrowserViewName, typeof(PresenterFtpBrowser), typeof(ViewFtpBrowser), typeof(IViewFtpBrowser));
        ViewManager.RegisterView(ApplicationGuid.AppMediaControlViewName, typeof(PresenterMediaControl), typeof(ViewMediaControl), typeof(IViewMediaControl));
        ViewManager.RegisterView(ApplicationGuid.AppPitBoardViewName, typeof(PresenterPitBoard), typeof(ViewPitBoard), typeof(IViewPitBoard));
        ViewManager.RegisterView(ApplicationGuid.AppEditPitBoardViewName, typeof(PresenterEditPitBoard), typeof(ViewEditPitBoard), typeof(IViewEditPitBoard));
        ViewManager.RegisterView(ApplicationGuid.AppEditLapViewName, typeof(PresenterEditLap), typeof(ViewEditLap), typeof(IViewEditLap));
        ViewManager.RegisterView(ApplicationGuid.AppReportingViewName, typeof(PresenterReporting), typeof(ViewReporting), typeof(IViewReporting));
        ViewManager.RegisterView(ApplicationGuid.AppGenerateReportViewName, typeof(PresenterGenerateReport), typeof(ViewGenerateReport), typeof(IViewGenerateReport));
        ViewManager.RegisterView(ApplicationGuid.AppRaceStatisticsViewName, typeof(PresenterRaceStatistics), typeof(ViewRaceStatistics), typeof(IViewRaceStatistics));
        ViewManager.RegisterView(ApplicationGuid.AppChangeLogViewName, typeof(PresenterChangeLog), typeof(ViewChangeLog), typeof(IViewChangeLog));
    }

    /// <summary>
    /// Registers the theme first, so the name is known to DevExpress before it is applied. Its
    /// resources are looked up in this assembly, whose full name is read from the running type.
    /// </summary>
    public override void SetThemeDevExpress()
    {
        Theme.RegisterTheme(new Theme(ApplicationGuid.ApplicationDarkTheme)
        {
            AssemblyName = GetType().Assembly.FullName
        });
        // Applies the theme registered just above to the whole application.
        ApplicationThemeHelper.ApplicationThemeName = ApplicationGuid.ApplicationDarkTheme;
    }

    public override void ShowSplashDevExpress()
    {
        // Delegates to SplashScreenHelper, so showing and closing stay in one helper.
        SplashScreenHelper.ShowSplashScreen();
    }

    public override void CloseSplashDevExpress()
    {
        // Closes the splash screen opened by ShowSplashDevExpress through the same helper.
        SplashScreenHelper.CloseSplashScreen();
    }

    /// <summary>
    /// Returns true only when a connection attempt ran to completion without throwing. Any missing
    /// or invalid parameter, a null resolve, or an exception gives false.
    /// </summary>
    public override bool AutoConnectWithArgs()
    {
        try
        {
            var mvpArgs = MvpArgs.GetInstance();
            // Each absent parameter becomes an empty string, so the checks below test only for
            // empty, never for null.
            var serverIp = mvpArgs.GetParameter("serverIp") ?? string.Empty;
            var serverPort = mvpArgs.GetParameter("serverPort") ?? string.Empty;
            var connectionMode = mvpArgs.GetParameter("connectionMode") ?? string.Empty;

            // Without a connectionMode parameter nothing is attempted and false is returned,
            // whatever serverIp and serverPort hold.
            if (string.IsNullOrEmpty(connectionMode))
            {
                return false;
            }

            var mode = EConnectionMode.ClientServer;

            // Matching ignores case: "Simulated" maps to StandAlone and "CONNECTED" maps to
            // Remote. Any other text, such as "LocalHost" or a typo, falls to the default and
            // gives ClientServer. The initial value set above is therefore always overwritten.
            switch (connectionMode.ToLowerInvariant())
            {
                case "simulated":
                    mode = EConnectionMode.StandAlone;
                    break;
                case "connected":
                    mode = EConnectionMode.Remote;
                    break;
                default:
                    mode = EConnectionMode.ClientServer;
                    break;
            }

            // Only Connected needs both serverIp and serverPort. Simulated and LocalHost go ahead
            // on localhost when serverIp is empty, as the connection dialog does.
            if (mode == EConnectionMode.Remote && (string.IsNullOrEmpty(serverIp) || string.IsNullOrEmpty(serverPort)))
            {
                return false;
            }
            // This runs after the Remote check, so only StandAlone and ClientServer can reach it
            // with an empty serverIp.
            if (string.IsNullOrEmpty(serverIp))
            {
                serverIp = "localhost";
            }

            // 5598 is used for StandAlone and ClientServer even when a serverPort is supplied. For
            // example, connectionMode "LocalHost" with serverPort "6000" still connects to
            // localhost on 5598.
            int port = 5598;
            if (mode == EConnectionMode.Remote)
            {
                // Only Remote reads serverPort. A value that is not an integer, such as "abc",
                // makes the method return false before any service is resolved.
                if (!int.TryParse(serverPort, out port))
                {
                    return false;
                }
            }

            // Both services are the singletons registered in InitIoc, so this must run after
            // InitIoc.
            var initializeServer = Kernel.Resolve<IServiceInitalizeServer>();
            var rpcClient = Kernel.Resolve<IServiceRpcClient>();
            if (initializeServer != null && rpcClient != null)
            {
                // The mode sets the user level and title, as in the connection dialog.
                rpcClient.ConnectionMode = mode;
                // Server components are initialised with the same mode and port that the connect
                // call below uses, and before that call is made.
                initializeServer.InitializeServerComponents(mode, port);
                // The connect mode is passed as the name of RpcConnectMode.Grpc. The login ends
                // before the data load that follows; it is waited for off the dispatcher, where its
                // awaits would otherwise resume.
                Task.Run(() => rpcClient.ConnectToServer(serverIp, port, $"{RpcConnectMode.Grpc}", string.Empty, string.Empty)).Wait();
                // If the connect task faults, Wait rethrows its exception wrapped in an
                // AggregateException. That exception reaches the catch below, so true is returned
                // only after a connect call that did not throw.
                return true;
            }

            return false;
        }
        catch (Exception ex)
        {
            // Any failure in parsing, resolving or connecting is logged as a warning with the
            // message only, without the stack trace, and turned into false.
            var logger = LogManager.GetCurrentClassLogger();
            logger?.Warn("AutoConnectWithArgs router handler failed, falling back to default logic: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Adds each library name to the shared AppOpenSourceList singleton, in the order written.
    /// </summary>
    public override void InitOpenSourceList()
    {
        AppOpenSourceList.Instance.AddOpenSourceLib("Castle Windsor");
        AppOpenSourceList.Instance.AddOpenSourceLib("Atom Framework");
        AppOpenSourceList.Instance.AddOpenSourceLib("Atfile Updater");
        AppOpenSourceList.Instance.AddOpenSourceLib("NLog");
        AppOpenSourceList.Instance.AddOpenSourceLib("Protobuf Google");
        AppOpenSourceList.Instance.AddOpenSourceLib("Protogen");
        AppOpenSourceList.Instance.AddOpenSourceLib("WPF MVP By Jordan Miles");
        AppOpenSourceList.Instance.AddOpenSourceLib("DevExpress");
        AppOpenSourceList.Instance.AddOpenSourceLib("Cadenza Score View and Tabulator Lib");
        AppOpenSourceList.Instance.AddOpenSourceLib("AToolsNative");
        AppOpenSourceList.Instance.AddOpenSourceLib("MuseScore");
        AppOpenSourceList.Instance.AddOpenSourceLib("Bravura");
        AppOpenSourceList.Instance.AddOpenSourceLib("gengen");
        AppOpenSourceList.Instance.AddOpenSourceLib("Tabulator");
        AppOpenSourceList.Instance.AddOpenSourceLib("Qualized JS");
        AppOpenSourceList.Instance.AddOpenSourceLib("Enum");
    }

    /// <summary>
    /// Runs on the dispatcher thread for every unhandled UI exception. It logs the exception and
    /// never rethrows, so the application keeps running after any UI exception.
    /// </summary>
    private void HandleGlobalException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        // The exception is marked handled before anything else runs, so it stays handled even if
        // resolving the model below throws.
        e.Handled = true;
        var logger = LogManager.GetCurrentClassLogger();

        try
        {
            // Resolves through the LorroRixClientModel factory registered in InitIoc, so this is
            // the same singleton registered under AppModel.
            var model = Kernel.Resolve<LorroRixClientModel>();
            // While the main presenter is closing, the exception is logged at Error level and the
            // method returns. The Fatal log at the end is skipped in that case.
            if (model?.ViewManager?.MainPresenter != null && model.ViewManager.MainPresenter.IsClosingView)
            {
                logger?.Error(e.Exception.Message + "\r\n" + e.Exception.StackTrace);
                return;
            }
        }
        catch (Exception ex)
        {
            // A failure to resolve the model or read its state is logged with this class name and
            // its message. Execution then falls through, so the original exception is still logged
            // as Fatal.
            logger.Error(GetType().Name + ": " + ex.Message);
        }

        // This is reached when no main presenter is closing, including when the model or its
        // presenter is null. It logs the message and stack trace at Fatal level.
        logger?.Fatal(e.Exception.Message + "\r\n" + e.Exception.StackTrace);
    }
}
