using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Castle.MicroKernel;
using Atom.Core;
using Atom.Core.Security;

namespace Atom.Mvp
{
	/// <summary>
	/// Boot strapper
	/// </summary>
	public static class AppStarter
	{
		#region Private fields
		/// <summary>
		/// MainThreadName
		/// </summary>
		public const string MainThreadName = "MainThread";
		private static IApp _app;
		private static CancellationTokenSource _cts;
		#endregion

		#region Public methods
		/// <summary>
		/// Cette méthode permet de demarrer un application de type MVP
		/// </summary>
		/// <param name="app">Application a démarrer</param>
		public static void Start(IApp app)
		{
			// Times startup up to the end of model initialisation; the time is logged only when
			// the security check passed on the first try.
			Stopwatch watch = Stopwatch.StartNew();

			_app = app;
			MvpArgs.GetInstance().Args = app.Infos.Args;
			Thread.CurrentThread.Name = AppStarter.MainThreadName;

			Model model = null;
			IKernel kernel = null;

			try
			{
				//Applique le Theme Visual Studio
				if (app.Infos.DisplayViews && !app.Infos.DelayedSetThemeDevExpress)
				{
					// The theme is applied here, before the splash, unless it was deferred until
					// after the IoC setup further down.
					app.SetThemeDevExpress();
				}

				//Affichage Splash
				if (app.Infos.DisplayViews && app.Infos.IsSplashScreen)
				{
					app.ShowSplashDevExpress();
				}

				//Vérification Instance multiple
				CheckInstanceMultiple();

				//Resolve l'application
				kernel = MvpKernel.GetInstance().Kernel;

				//Ecriture du log demarrage
				app.InitIocBase();

				//Ioc
				app.InitIoc();

				//Gestion de la liste des Open Source
				app.InitOpenSourceList();

				//Application d'un theme spécifique à l'application
				app.SetTheme();

				//Applique le Theme Visual Studio
				if (app.Infos.DisplayViews && app.Infos.DelayedSetThemeDevExpress)
				{
					app.SetThemeDevExpress();
				}

				//Crée le repertoire des données locales
				CreateDirApplicationLocalData();

				//Crée le repertoire data de l' application
				app.CreateAppDirectoriesOrFiles();

				//Vérification de la clé de sécurité
				bool isSecuritySuccess = AtomSecurity.CheckSecurity(app.Infos.SecurityString);
				// True only when the check failed and the AppSecurity dialog is shown; the startup
				// time is then not logged.
				bool isSilentMode = !isSecuritySuccess && app.Infos.DisplayViews;

				if (!isSecuritySuccess)
				{
					if (app.Infos.DisplayViews)
					{
						//App security
						IViewWithCallback appSecurity = (IViewWithCallback)app.Infos.ViewManager.GetView("Security");
						// Both delegates are resolved separately by name, so they come from the
						// same instance only if the container returns a singleton.
						appSecurity.CheckSecurityDelegate = app.Infos.Kernel.Resolve<IPresenterAppSecurity>("SecurityPresenter").CheckSecurity;
						appSecurity.CloseFormDelegate = app.Infos.Kernel.Resolve<IPresenterAppSecurity>("SecurityPresenter").CloseView;
						// The splash is closed first so it does not cover the modal security
						// dialog.
						app.CloseSplashDevExpress();
						app.Infos.ViewManager.ShowDialog("Security", null);
					}
					else
					{
						app.CloseApp();
						return;
					}
				}

				// Checked again after the dialog because isSecuritySuccess is not updated by it;
				// startup always stops here when the first check failed.
				if (!isSecuritySuccess)
				{
					app.CloseApp();
					return;
				}

				app.CheckExternalLicense();

				//Affichage du Splash
				if (!app.Infos.IsClientServer && app.Infos.IsSplashScreen)
				{
					app.DisplaySplashScreen();
				}

				//Initialise le Modèle
				model = kernel.Resolve<Model>("Model");
				model.SetApp(app);
				model.Init();

				watch.Stop();
				if (!isSilentMode)
				{
					model.Logger.Info("Time of starting application : " + watch.Elapsed.TotalSeconds.ToString("f2", CultureInfo.InvariantCulture) + " seconds");
				}

				bool isConnected = false;
				if (app.Infos.IsClientServer && app.Infos.DisplayViews)
				{
					if (app.AutoConnectWithArgs())
					{
						isConnected = true;
					}
					else
					{
						isConnected = ShowDialogConnect();
					}
					if (isConnected)
					{
						Stopwatch watchLoadData = Stopwatch.StartNew();
						if (app.Infos.IsSplashScreen && app.Infos.DisplayViews)
						{
							// The splash is shown again for the data load that follows a
							// successful connection.
							app.DisplaySplashScreen();
							app.ShowSplashDevExpress();
						}

						StartConnectionProgressBar(app);
						model.LoadData();

						watchLoadData.Stop();
						model.Logger.Info("Load data : " + watchLoadData.Elapsed.TotalSeconds.ToString("f2", CultureInfo.InvariantCulture) + " seconds");
					}
				}
				// The main window opens only with views enabled and, in client-server mode, only
				// after a successful connection; in every other case the model connects to the
				// database directly.
				if ((!app.Infos.IsClientServer || isConnected) && app.Infos.DisplayViews)
				{
					DisplayMainForm();
				}
				else
				{
					model.ConnectToDatabase();
				}
			}
			catch (Exception e)
			{
				//Ecriture des exceptions
				if (model != null)
				{
					// Only logged when the model was resolved; earlier failures are only passed to
					// FatalError.
					model.Logger.Fatal(e, "Exception thrown on application startup");
					kernel.ReleaseComponent(model);
				}
				EndConnectionProgressBar(app);
				app.CloseApp();
				app.FatalError(e);
			}
		}

		/// <summary>
		/// ConnectToServer
		/// </summary>
		private static bool ShowDialogConnect()
		{
			//Affichage dialogue connexion
			ShowConnectView();
			// A successful local or remote connection both count as connected.
			return (ConnectionStatus.IsRemoteConnected || ConnectionStatus.IsLocalConnected);
		}

		/// <summary>
		/// Create the data directory
		/// </summary>
		private static void CreateDirApplicationLocalData()
		{
			//Create the database directory if not exist
			string directoryApplicationLocalData = PathTools.GetApplicationDataPath(string.Empty);
			Directory.CreateDirectory(directoryApplicationLocalData);
		}

		/// <summary>
		/// Affiche la fenetre principale de l'application
		/// </summary>
		private static void DisplayMainForm()
		{
			if (AppStarter._app != null)
			{
				IView mainView = AppStarter._app.Infos.ViewManager.GetView(AppConstants.VIEW_MAIN);
				if (mainView is IViewLoaded)
				{
					IViewLoaded viewLoaded = (IViewLoaded)mainView;
					// The splash closes when the main view reports it has loaded, so the splash
					// covers the window's load time.
					viewLoaded.ViewLoaded += OnViewLoaded;
				}

				AppStarter._app.DisplayMainForm();
			}
		}

		/// <summary>
		/// Affiche le dialogue de connexion
		/// </summary>
		private static void ShowConnectView()
		{
			if (AppStarter._app != null)
			{
				IView connect = AppStarter._app.Infos.ViewManager.GetView("Connect");
				if (connect is IViewLoaded)
				{
					IViewLoaded viewLoaded = (IViewLoaded)connect;
					viewLoaded.ViewLoaded += OnViewLoaded;
				}

				AppStarter._app.Infos.ViewManager.ShowDialog("Connect", null);
			}
		}

		/// <summary>
		/// OnViewLoaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnViewLoaded(object sender, EventArgs e)
		{
			if (AppStarter._app != null)
				AppStarter._app.CloseSplashDevExpress();
		}

		/// <summary>
		/// Vérifie le nombre d'instance de l'application
		/// lancée sur le poste local
		/// </summary>
		private static void CheckInstanceMultiple()
		{
			bool isStarting = true;
			// Prompts only when more than one instance is running, which counts the current one.
			if (_app.Infos.SingleInstance && _app.Infos.DisplayViews && ApplicationHelper.GetApplicationInstancesStarted() > 1)
			{
				if (MessageBox.Show("Erreur : 00005B\n" + "Cet application est déjà démarrée sur le poste local.\n\n Afin d'éviter un conflit lors de nos opérations de sauvegarde et de restauration, il est impératif de fermer toutes les autres instances." + "\n\nVoulez-vous fermer toutes les instances démarrées de " + _app.Infos.Name + "?", "Vérification", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					// Starting continues only if stopping the other instances succeeds.
					isStarting = ApplicationHelper.KillApplicationInstancesStarted();
				}
				else
				{
					isStarting = false;
				}
			}
			if (!isStarting)
				_app.CloseApp();
		}

		private static void StartConnectionProgressBar(IApp app)
		{
			_cts = new CancellationTokenSource();
			Task.Run(() =>
			{
			}, _cts.Token);
		}

		private static void EndConnectionProgressBar(IApp app)
		{
			_cts?.Cancel();
		}
		#endregion
	}
}
