/*
 * Bootstraps a WPF desktop client on an MVP base class. The constructor sets the application
 * metadata, the shutdown mode and a handler for unhandled UI exceptions. InitIoc registers the
 * model, networking, domain services and proxy controllers in the Castle Windsor kernel, then maps
 * view keys to presenter, view and view-interface triples. The other overrides set the DevExpress
 * theme, show and close the splash screen, list open-source libraries, and connect automatically
 * from command-line parameters. AutoConnectWithArgs and the exception handler both resolve named
 * singletons that InitIoc registers, so they depend on InitIoc having run first and on the same
 * names being used in both places.
 */
using System;
using System.Linq;
using System.Windows;

using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Mvp.WebApi;

using Atom.Network;
using Atom.Network.Grpc;
using Atom.Network.Grpc.Client;
using Atom.Network.Rpc;
using Atom.Network.Wcf;

using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

using DevExpress.Xpf.Core;

using NLog;

using LorroRix.Client.IService.Service;
using LorroRix.Client.IView;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.Service;
using LorroRix.Client.ModelMetier.Service.Grpc;
using LorroRix.Client.Presenter;
using LorroRix.Client.Report;
using LorroRix.Client.StaticData;
using LorroRix.Client.View;
using LorroRix.Client.View.Helpers;
using LorroRix.Client.WebApi;
using LorroRix.Client.WebApi.Controllers;

using LorroRix.ObjectData.WcfMessages;

using LorroRix.StrategyEngine.ISe.Proxy;

namespace App;

/// <summary>
/// Logique d'interaction pour App.xaml
/// </summary>
public sealed partial class LorroRixClientApp : AppBaseWpf
{

	/// <summary>
	/// Builds the AppData assigned to base.Infos, which holds identity strings, display and
	/// single-instance flags, client-server mode and the license modes that are enabled. It then
	/// sets how the application shuts down and how it handles uncaught UI exceptions.
	/// </summary>
	public LorroRixClientApp()
	{
		base.Infos = new AppData
		{
			AppId = h.bj(-1507720231),
			DisplayViews = true,
			IsSplashScreen = true,
			IsClientServer = true,
			SingleInstance = true,
			Name = h.bj(-1507720202),
			Manufacturer = h.bj(-1507720217),
			SecurityString = h.bj(-1507720425),
			FingerprintLicenseEnabled = true,
			CloudLicenseEnabled = true,
			OfflineLicenseEnabled = true,
			TrialLicenseEnabled = true,
			StarterLicenseAllowed = true,
			AppReleaseDate = new DateTime(2023, 6, 2)
		};
		// With OnExplicitShutdown, closing any window, including the main one, does not end the
		// WPF application. The process keeps running until Shutdown is called explicitly.
		base.ShutdownMode = ShutdownMode.OnExplicitShutdown;
		// Exceptions that escape code on the UI dispatcher are sent to
		// OnDispatcherUnhandledException. That handler marks them handled, so they are logged
		// instead of terminating the application.
		base.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(OnDispatcherUnhandledException);
	}

	/// <summary>
	/// Registration runs in three steps: type tables, kernel components, then view mappings. The
	/// view mappings are skipped in unit-test mode, so tests get every service and controller but
	/// no views.
	/// </summary>
	public override void InitIoc()
	{
		// Reads the Kernel property and discards the value, so any work its getter does happens
		// before the listener lookup below, which goes through MvpKernel instead.
		_ = base.Kernel;
		// The listener is looked up by name, and the result is null-checked before use. When one
		// is returned, its filter becomes a predicate that matches any parameter string containing
		// a fixed substring.
		Atom.Core.Listener.IServiceListening serviceListening = MvpKernel.GetInstance().Kernel.Resolve<Atom.Core.Listener.IServiceListening>(h.bj(-1507720408));
		if (serviceListening != null)
		{
			serviceListening.ShouldFilter = (string param) => param.Contains(h.bj(-1507719763));
		}
		// Both type initializers run before the first Register call, so their tables are in place
		// before any component can be resolved from the kernel.
		KnownTypeListGenerated.InitializeProtobufTypes();
		RegisterTypeService.InitializeTypes();

		// Each Singleton component is created once per kernel and then shared by every resolver.
		// The model's name is reused by OnDispatcherUnhandledException to fetch this same
		// instance.
		base.Kernel.Register(Component.For<LorroRixClientModel>().Named(h.bj(-1507720359)).LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<WebApiHost>().ImplementedBy<LorroRixWebApiHost>().Named(h.bj(-1507720363))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceClientConfig>().ImplementedBy<ServiceClientConfig>().Named(h.bj(-1507720324))
			.LifeStyle.Is(LifestyleType.Singleton));
		// This registration has no Named call, so Castle gives it its default name, and callers
		// are expected to resolve it by type.
		base.Kernel.Register(Component.For<GrpcClientChannelManager>().ImplementedBy<GrpcClientChannelManager>().LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<GrpcClientConfigurationBase>().ImplementedBy<LorroRixGrpcClientConfiguration>()
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<ClientMessageHandlerBase>().ImplementedBy<LorroRixClientMessageHandler>().LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<ClientAuthentificationBase>().ImplementedBy<LorroRixClientAuthentication>()
			.LifeStyle.Is(LifestyleType.Singleton));
		// AutoConnectWithArgs resolves IServiceRpcClient by type and not by name, and receives
		// this duplex gRPC client, which is the component registered for that service here.
		base.Kernel.Register(Component.For<IServiceRpcClient>().ImplementedBy<ServiceGrpcDuplexClient>().Named(h.bj(-1507720550))
			.LifeStyle.Is(LifestyleType.Singleton));
		// AutoConnectWithArgs resolves this component by the same name but as the concrete
		// ServiceInitalizeServer type. That works because the name selects this registration, and
		// its instance is of that class.
		base.Kernel.Register(Component.For<IServiceInitalizeServer>().ImplementedBy<ServiceInitalizeServer>().Named(h.bj(-1507720573))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceEventSession>().ImplementedBy<ServiceEventSession>().Named(h.bj(-1507720530))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceContextSelector>().ImplementedBy<ServiceContextSelector>().Named(h.bj(-1507720498))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceTrack>().ImplementedBy<ServiceTrack>().Named(h.bj(-1507720477))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceDataStream>().ImplementedBy<ServiceDataStream>().Named(h.bj(-1507720694))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceCarDriver>().ImplementedBy<ServiceCarDriver>().Named(h.bj(-1507720652))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceTimes>().ImplementedBy<ServiceTimes>().Named(h.bj(-1507720617))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceRaceItem>().ImplementedBy<ServiceRaceItem>().Named(h.bj(-1507720578))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceRaceMessage>().ImplementedBy<ServiceRaceMessage>().Named(h.bj(-1507720806))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceRaceTime>().ImplementedBy<ServiceRaceTime>().Named(h.bj(-1507720773))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceReplayerLogs>().ImplementedBy<ServiceReplayerLogs>().Named(h.bj(-1507720793))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceCalculation>().ImplementedBy<ServiceCalculation>().Named(h.bj(-1507720761))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceRaceParameters>().ImplementedBy<ServiceRaceParameters>().Named(h.bj(-1507720722))
			.LifeStyle.Is(LifestyleType.Singleton));

		// Position, speed, gap, reporting, media and configuration services follow the same
		// pattern: one named singleton per interface, each with its own name.
		base.Kernel.Register(Component.For<IServiceCalculationPosition>().ImplementedBy<ServiceCalculationPosition>().Named(h.bj(-1507720948))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceInstantSpeed>().ImplementedBy<ServiceInstantSpeed>().Named(h.bj(-1507720923))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceInstantGap>().ImplementedBy<ServiceInstantGap>().Named(h.bj(-1507720893))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceTimingReport>().ImplementedBy<ServiceTimingReport>().Named(h.bj(-1507720853))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceWebApi>().ImplementedBy<ServiceWebApi>().Named(h.bj(-1507721077))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceCustomFieldValue>().ImplementedBy<ServiceCustomFieldValue>().Named(h.bj(-1507721039))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceCustomView>().ImplementedBy<ServiceCustomView>().Named(h.bj(-1507721003))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceExportTiming>().ImplementedBy<ServiceExportTiming>().Named(h.bj(-1507720969))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceGps>().ImplementedBy<ServiceGps>().Named(h.bj(-1507721193))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceGpsLivePosition>().ImplementedBy<ServiceGpsLivePosition>().Named(h.bj(-1507721160))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceVideoStream>().ImplementedBy<ServiceVideoStream>().Named(h.bj(-1507721123))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceServerConfig>().ImplementedBy<ServiceServerConfig>().Named(h.bj(-1507721090))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceCarSelection>().ImplementedBy<ServiceCarSelection>().Named(h.bj(-1507719266))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceTextMessage>().ImplementedBy<ServiceTextMessage>().Named(h.bj(-1507719234))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceMediaRecord>().ImplementedBy<ServiceMediaRecord>().Named(h.bj(-1507719201))
			.LifeStyle.Is(LifestyleType.Singleton));

		base.Kernel.Register(Component.For<IServiceClass>().ImplementedBy<ServiceClass>().Named(h.bj(-1507719176))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceStrategyEngine>().ImplementedBy<ServiceStrategyEngine>().Named(h.bj(-1507719193))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServicePitBoard>().ImplementedBy<ServicePitBoard>().Named(h.bj(-1507719419))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceExcelAddin>().ImplementedBy<ServiceExcelAddin>().Named(h.bj(-1507719391))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceDataSourceBuilder>().ImplementedBy<ServiceDataSourceBuilder>().Named(h.bj(-1507719357))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceStint>().ImplementedBy<ServiceStint>().Named(h.bj(-1507719316))
			.LifeStyle.Is(LifestyleType.Singleton));
		base.Kernel.Register(Component.For<IServiceReport>().ImplementedBy<ServiceReport>().Named(h.bj(-1507719535))
			.LifeStyle.Is(LifestyleType.Singleton));
		//Controller/Services
		base.Kernel.Register(Component.For(typeof(ISeEventProxy)).ImplementedBy(typeof(EventController))
			.LifeStyle.Is(LifestyleType.Transient));
		// Like the EventController registration just above, each strategy-engine proxy interface
		// maps to a Transient controller. Unlike the singleton services, every resolution gets a
		// new controller instance.
		base.Kernel.Register(Component.For(typeof(ISeSessionProxy)).ImplementedBy(typeof(SessionController))
			.LifeStyle.Is(LifestyleType.Transient));
		base.Kernel.Register(Component.For(typeof(ISeTrackProxy)).ImplementedBy(typeof(TrackController))
			.LifeStyle.Is(LifestyleType.Transient));
		base.Kernel.Register(Component.For(typeof(ISeCarsProxy)).ImplementedBy(typeof(CarsController))
			.LifeStyle.Is(LifestyleType.Transient));
		base.Kernel.Register(Component.For(typeof(ISeLapsProxy)).ImplementedBy(typeof(LapsController))
			.LifeStyle.Is(LifestyleType.Transient));
		base.Kernel.Register(Component.For(typeof(ISeCustomFieldsProxy)).ImplementedBy(typeof(CustomFieldController))
			.LifeStyle.Is(LifestyleType.Transient));
		base.Kernel.Register(Component.For(typeof(ISeCustomValuesProxy)).ImplementedBy(typeof(CustomValueController))
			.LifeStyle.Is(LifestyleType.Transient));
		base.Kernel.Register(Component.For(typeof(ISeCustomViewsProxy)).ImplementedBy(typeof(CustomViewController))
			.LifeStyle.Is(LifestyleType.Transient));

		// In unit-test mode the method returns here. Every service and controller is in the
		// kernel, but no view key is registered with ViewManager.
		if (base.IsUnitTestMode)
		{
			return;
		}

		// Each RegisterView call binds a key to a presenter type, a concrete view type and the
		// view interface. ViewMain is the one key given here as a literal string, and every other
		// key comes from h.bj.
		base.ViewManager.RegisterView("ViewMain", typeof(PresenterMain), typeof(ViewMain), typeof(IViewMain));
		base.ViewManager.RegisterView(h.bj(-1507719500), typeof(PresenterLorroRixClientSplashscreen),
			typeof(Atom.Mvp.Wpf.Views.ViewSplashScreen), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewSplashScreen));
		base.ViewManager.RegisterView(h.bj(-1507719463), typeof(Atom.Mvp.Wpf.Views.PresenterLoadingScreen),
			typeof(Atom.Mvp.Wpf.Views.ViewLoadingScreen), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewLoadingScreen));
		base.ViewManager.RegisterView(h.bj(-1507719473), typeof(Atom.Mvp.Wpf.Views.PresenterAbout),
			typeof(Atom.Mvp.Wpf.Views.ViewAbout), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewAbout));
		base.ViewManager.RegisterView(h.bj(-1507719429), typeof(Atom.Mvp.Wpf.Views.PresenterLog), typeof(Atom.Mvp.Wpf.Views.ViewLog),
			typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewLog));
		// The shared log view and its interface are reused with a different presenter, so ViewLog
		// is registered under two keys that differ only in their presenter.
		base.ViewManager.RegisterView(h.bj(-1507719439), typeof(PresenterStrategyEngineLogs), typeof(Atom.Mvp.Wpf.Views.ViewLog),
			typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewLog));
		base.ViewManager.RegisterView(h.bj(-1507719652), typeof(Atom.Mvp.Wpf.Views.PresenterNotification),
			typeof(Atom.Mvp.Wpf.Views.ViewNotification), typeof(Atom.Mvp.Wpf.Views.Interfaces.IViewNotification));

		base.ViewManager.RegisterView(h.bj(-1507719680), typeof(PresenterConnection), typeof(ViewConnection), typeof(IViewConnection));
		base.ViewManager.RegisterView(h.bj(-1507719628), typeof(PresenterConfigClient), typeof(ViewClientConfig), typeof(IViewClientConfig));
		base.ViewManager.RegisterView(h.bj(-1507719591), typeof(PresenterClientConnected), typeof(ViewClientConnected), typeof(IViewClientConnected));
		base.ViewManager.RegisterView(h.bj(-1507719613), typeof(PresenterEditEvent), typeof(ViewEditEvent), typeof(IViewEditEvent));
		base.ViewManager.RegisterView(h.bj(-1507719565), typeof(PresenterEditSession), typeof(ViewEditSession), typeof(IViewEditSession));
		base.ViewManager.RegisterView(h.bj(-1507719583), typeof(PresenterCurrentInfo), typeof(ViewCurrentInfo), typeof(IViewCurrentInfo));
		base.ViewManager.RegisterView(h.bj(-1507719797), typeof(PresenterEditDataStreamConfig), typeof(ViewEditDataStreamConfig),
			typeof(IViewEditDataStreamConfig));
		// The leaderboard, lap-time, gap and stint entries pair V2 presenters with view types
		// whose names have no V2 suffix. Any view swap must keep the interface each presenter
		// expects.
		base.ViewManager.RegisterView(h.bj(-1507719760), typeof(PresenterLeaderBoardV2), typeof(ViewLeaderBoard), typeof(IViewLeaderBoard));
		base.ViewManager.RegisterView(h.bj(-1507719718), typeof(PresenterReplayerLogs), typeof(ViewReplayerLogs), typeof(IViewReplayerLogs));
		base.ViewManager.RegisterView(h.bj(-1507719741), typeof(PresenterLiveGaps), typeof(ViewLiveGaps), typeof(IViewLiveGaps));
		base.ViewManager.RegisterView(h.bj(-1507719696), typeof(PresenterEditCar), typeof(ViewEditCar), typeof(IViewEditCar));
		base.ViewManager.RegisterView(h.bj(-1507719706), typeof(PresenterEditTrack), typeof(ViewEditTrack), typeof(IViewEditTrack));
		base.ViewManager.RegisterView(h.bj(-1507719926), typeof(PresenterLiveTrack), typeof(ViewLiveTrack), typeof(IViewLiveTrack));

		base.ViewManager.RegisterView(h.bj(-1507719874), typeof(PresenterVideoPlayer), typeof(ViewVideoPlayer), typeof(IViewVideoPlayer));
		base.ViewManager.RegisterView(h.bj(-1507719904), typeof(PresenterGridLaps), typeof(ViewGridLaps), typeof(IViewGridLaps));
		base.ViewManager.RegisterView(h.bj(-1507719851), typeof(PresenterGridStints), typeof(ViewGridStints), typeof(IViewGridStints));
		base.ViewManager.RegisterView(h.bj(-1507719816), typeof(PresenterDrivingTimes), typeof(ViewDrivingTimes), typeof(IViewDrivingTimes));
		base.ViewManager.RegisterView(h.bj(-1507719835), typeof(PresenterImportTimingReport), typeof(ViewImportTimingReport),
			typeof(IViewImportTimingReport));
		base.ViewManager.RegisterView(h.bj(-1507720064), typeof(PresenterLaptimeGraphV2), typeof(ViewLaptimeGraph), typeof(IViewLaptimeGraph));
		base.ViewManager.RegisterView(h.bj(-1507720023), typeof(PresenterGapGraphV2), typeof(ViewGapGraph), typeof(IViewGapGraph));
		base.ViewManager.RegisterView(h.bj(-1507719970), typeof(PresenterRaceMessages), typeof(ViewRaceMessages), typeof(IViewRaceMessages));
		base.ViewManager.RegisterView(h.bj(-1507719993), typeof(PresenterCustomView), typeof(ViewCustomView), typeof(IViewCustomView));
		base.ViewManager.RegisterView(h.bj(-1507719958), typeof(PresenterEditServerConfig), typeof(ViewEditServerConfig),
			typeof(IViewEditServerConfig));

		base.ViewManager.RegisterView(h.bj(-1507720169), typeof(PresenterInstantSpeedCompare), typeof(ViewInstantSpeedCompare),
			typeof(IViewInstantSpeedCompare));
		base.ViewManager.RegisterView(h.bj(-1507720143), typeof(PresenterSelectInstantSpeedCars), typeof(ViewSelectInstantSpeedCars),
			typeof(IViewSelectInstantSpeedCars));
		base.ViewManager.RegisterView(h.bj(-1507720112), typeof(PresenterEditGpsPosition), typeof(ViewEditGpsPosition), typeof(IViewEditGpsPosition));
		base.ViewManager.RegisterView(h.bj(-1507720066), typeof(PresenterAudioPlayer), typeof(ViewAudioPlayer), typeof(IViewAudioPlayer));
		base.ViewManager.RegisterView(h.bj(-1507720096), typeof(PresenterSelectEventToImport), typeof(ViewSelectEventToImport),
			typeof(IViewSelectEventToImport));
		// The reconnection, lap detail, trajectory and scheduler views follow the same triple
		// pattern. The key, presenter, view and interface must all belong to the same feature.
		base.ViewManager.RegisterView(h.bj(-1507718269), typeof(PresenterTryReconnect), typeof(ViewTryReconnect), typeof(IViewTryReconnect));
		base.ViewManager.RegisterView(h.bj(-1507718220), typeof(PresenterLapDetail), typeof(ViewLapDetail), typeof(IViewLapDetail));
		base.ViewManager.RegisterView(h.bj(-1507718184), typeof(PresenterTrajectory), typeof(ViewTrajectory), typeof(IViewTrajectory));
		base.ViewManager.RegisterView(h.bj(-1507718205), typeof(PresenterScheduler), typeof(ViewScheduler), typeof(IViewScheduler));
		base.ViewManager.RegisterView(h.bj(-1507718153), typeof(PresenterEditSchedulerOptions), typeof(ViewEditSchedulerOptions),
			typeof(IViewEditSchedulerOptions));

		base.ViewManager.RegisterView(h.bj(-1507718384), typeof(PresenterTextMessages), typeof(ViewTextMessages), typeof(IViewTextMessages));
		base.ViewManager.RegisterView(h.bj(-1507718343), typeof(PresenterEditTextMessage), typeof(ViewEditTextMessage),
			typeof(IViewEditTextMessage));
		base.ViewManager.RegisterView(h.bj(-1507718361), typeof(PresenterEditClass), typeof(ViewEditClass), typeof(IViewEditClass));
		base.ViewManager.RegisterView(h.bj(-1507718325), typeof(PresenterExportSpeed), typeof(ViewExportSpeed), typeof(IViewExportSpeed));
		base.ViewManager.RegisterView(h.bj(-1507718275), typeof(PresenterRaceItems), typeof(ViewRaceItems), typeof(IViewRaceItems));
		base.ViewManager.RegisterView(h.bj(-1507718303), typeof(PresenterStintGraphV2), typeof(ViewStintGraph), typeof(IViewStintGraph));
		base.ViewManager.RegisterView(h.bj(-1507718508), typeof(PresenterFtpBrowser), typeof(ViewFtpBrowser), typeof(IViewFtpBrowser));
		base.ViewManager.RegisterView(h.bj(-1507718469), typeof(PresenterMediaControl), typeof(ViewMediaControl), typeof(IViewMediaControl));
		base.ViewManager.RegisterView(h.bj(-1507718484), typeof(PresenterPitBoard), typeof(ViewPitBoard), typeof(IViewPitBoard));
		base.ViewManager.RegisterView(h.bj(-1507718447), typeof(PresenterEditPitBoard), typeof(ViewEditPitBoard), typeof(IViewEditPitBoard));
		base.ViewManager.RegisterView(h.bj(-1507718406), typeof(PresenterEditLap), typeof(ViewEditLap), typeof(IViewEditLap));
		base.ViewManager.RegisterView(h.bj(-1507718424), typeof(PresenterReporting), typeof(ViewReporting), typeof(IViewReporting));
		base.ViewManager.RegisterView(h.bj(-1507718628), typeof(PresenterGenerateReport), typeof(ViewGenerateReport), typeof(IViewGenerateReport));
	}

	/// <summary>
	/// Registers a custom theme whose resources come from the assembly named below, then selects it
	/// by the same name. Registering it first lets that name refer to this theme.
	/// </summary>
	public override void SetThemeDevExpress()
	{
		Theme.RegisterTheme(new Theme(h.bj(-1507718597))
		{
			AssemblyName = h.bj(-1507718609)
		});
		ApplicationThemeHelper.ApplicationThemeName = h.bj(-1507718597);
	}

	/// <summary>
	/// Delegates to SplashScreenHelper. The base class controls when the splash screen is shown
	/// and, through CloseSplashDevExpress, when it is closed.
	/// </summary>
	public override void ShowSplashDevExpress()
	{
		SplashScreenHelper.ShowSplashScreen();
	}

	public override void CloseSplashDevExpress()
	{
		SplashScreenHelper.CloseSplashScreen();
	}

	/// <summary>
	/// Returns true only when the command line names a connection mode, the Remote checks pass, and
	/// both the server initializer and the RPC client are resolved. Every exception is caught,
	/// logged as a warning, and turned into false.
	/// </summary>
	public override bool AutoConnectWithArgs()
	{
		try
		{
			MvpArgs instance = MvpArgs.GetInstance();
			// The first parameter becomes the host argument of ConnectToServer, and text is parsed
			// only in Remote mode. Both default to empty strings when absent, so the emptiness
			// checks below also cover a missing parameter.
			string parameter = instance.GetParameter(h.bj(-1507718529)) ?? string.Empty;
			string text = instance.GetParameter(h.bj(-1507718558)) ?? string.Empty;
			string parameter2 = instance.GetParameter(h.bj(-1507718768));
			// Without a mode parameter nothing is attempted, so starting with no arguments leaves
			// the connection to the user.
			if (string.IsNullOrEmpty(parameter2))
			{
				return false;
			}

			// StandAlone is the starting value, so a mode string that matches no case keeps it.
			// For example, "udp" connects as StandAlone with result 5598.
			EConnectionMode eConnectionMode = EConnectionMode.StandAlone;
            // Lower-casing makes the match case-insensitive, so "TCP" and "Local" select Remote
            // and ClientServer.
            switch (parameter2.ToLowerInvariant())
            {
                case "see":
                    eConnectionMode = EConnectionMode.StandAlone;
                    break;
                case "local":
                    eConnectionMode = EConnectionMode.ClientServer;
                    break;
                case "tcp":
                    eConnectionMode = EConnectionMode.Remote;
                    break;
            }
            // Only Remote requires both host and numeric text. In StandAlone and ClientServer an
            // empty host is still passed to ConnectToServer below.
            if (eConnectionMode == EConnectionMode.Remote && (string.IsNullOrEmpty(parameter) || string.IsNullOrEmpty(text)))
			{
				return false;
			}

			// 5598 is kept for StandAlone and ClientServer, and only Remote replaces it with the
			// parsed text. For example, "tcp" with text "6000" gives 6000, while text "abc" fails
			// TryParse and returns false without connecting.
			int result = 5598;
			if (eConnectionMode == EConnectionMode.Remote)
			{
				if (!int.TryParse(text, out result))
				{
					return false;
				}
			}

			// Resolved by name under the concrete class, not the interface used at registration,
			// because InitializeServerComponents is called on this instance.
			var serviceInitalizeServer = base.Kernel.Resolve<ServiceInitalizeServer>(h.bj(-1507720573));
			IServiceRpcClient serviceRpcClient = base.Kernel.Resolve<IServiceRpcClient>();
			// If either component is null, nothing is initialized or connected and the method
			// reports false.
			if (serviceInitalizeServer != null && serviceRpcClient != null)
			{
				// Server components are initialized with the chosen mode and number before the
				// client connects, and the same number is passed on to ConnectToServer.
				serviceInitalizeServer.InitializeServerComponents(eConnectionMode, result);
				// The binding mode is passed as the enum's name, NetHttp. The two empty strings,
				// false and null fill the remaining connection arguments.
				serviceRpcClient.ConnectToServer(parameter, result, WcfBindingMode.NetHttp.ToString(), string.Empty, string.Empty, false,
					null);
				return true;
			}

			return false;
		}
		catch (Exception ex)
		{
			// The logger is obtained only when an exception occurs, and the warning combines a
			// fixed prefix with the exception message.
			Logger currentClassLogger = LogManager.GetCurrentClassLogger();
			if (currentClassLogger != null)
			{
				currentClassLogger.Warn(h.bj(-1507718695) + ex.Message);
			}

			return false;
		}
	}

	/// <summary>
	/// Adds sixteen entries, one per call, to the shared AppOpenSourceList instance in a fixed
	/// order, so each call appends exactly one library name.
	/// </summary>
	public override void InitOpenSourceList()
	{
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507718677));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507719020));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507719115));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507717208));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507717281));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507717415));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507717512));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507717675));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507717795));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507717935));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507718056));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507716150));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507716281));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507716360));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507716510));
		AppOpenSourceList.Instance.AddOpenSourceLib(h.bj(-1507716639));
	}

	/// <summary>
	/// Handled is set before anything else, so the exception is treated as handled on every path
	/// through this method. What changes between paths is only the log level.
	/// </summary>
	private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
	{
		e.Handled = true;
		Logger logger = LogManager.GetCurrentClassLogger();
		try
		{
			// The model is fetched by the name it was registered under. If the main presenter is
			// already closing its view, the error is logged at Error level and the method returns
			// early, so it never reaches the Fatal log below.
			LorroRixClientModel lorroRixClientModel = base.Kernel.Resolve<LorroRixClientModel>(h.bj(-1507720359));
			if (lorroRixClientModel?.ViewManager?.MainPresenter != null && lorroRixClientModel.ViewManager.MainPresenter.IsClosingView)
			{
				logger?.Error(e.Exception.Message + h.bj(-1507716934) + e.Exception.StackTrace);
				return;
			}
		}
		catch (Exception ex)
		{
			// A failure while resolving the model or checking the presenter is logged with the
			// class name. Control then continues, so the original exception is still logged as
			// Fatal.
			logger.Error(GetType().Name + h.bj(-1507716942) + ex.Message);
		}

		// Reached whenever the main presenter is not closing, is unavailable, or could not be
		// checked. It logs the message and stack trace joined by the same separator used at Error
		// level.
		logger?.Fatal(e.Exception.Message + h.bj(-1507716934) + e.Exception.StackTrace);
	}
}
