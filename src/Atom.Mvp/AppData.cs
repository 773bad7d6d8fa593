using System;
using Castle.MicroKernel;
using Atom.Mvp.Factory;
using Atom.Core;
using Atom.Core.Security;

namespace Atom.Mvp
{
	/// <summary>
	/// Application data
	/// </summary>
	public class AppData
	{
		#region Private fields
		/// <summary>
		/// Copied into MvpArgs at the start of AppStarter.Start, so later changes here do not reach
		/// MvpArgs.
		/// </summary>
		private string[] args;
		private string securityString;
		private string appId;
		private bool isClientServer;
		private bool isSplashScreen;
		private bool displayView;
		private IViewFactory viewManager;
		private IKernel kernel;

		//new
		private string name;
		private string manufacturer;
		private bool trialLicenseEnabled;
		private bool cloudLicenseEnabled;
		private bool offlineLicenseEnabled;
		private bool fingerprintLicenseEnabled;
		private bool starterLicenseAllowed;
		private DateTime appReleaseDate;
		private PathTools.AppDataDirectoryType appDataDirectory;
		private bool isLicenseActionWriter;
		private bool isLicenseActionReader;

		//Add 14/08/2025
		private bool singleInstance;
		private bool delayedSetThemeDevExpress;
		#endregion
		/// <summary>
		/// Args
		/// </summary>
		public String[] Args
		{
			get
			{
				return args;
			}
			set
			{
				args = value;
			}
		}

		/// <summary>
		/// Security string
		/// </summary>
		public string SecurityString
		{
			// Passed to AtomSecurity.CheckSecurity at startup; a failed check closes the
			// application unless the AppSecurity dialog runs first.
			get
			{
				return securityString;
			}
			set
			{
				securityString = value;
			}
		}

		/// <summary>
		/// Application Id
		/// </summary>
		public string AppId
		{
			get
			{
				return appId;
			}
			set
			{
				appId = value;
			}
		}

		/// <summary>
		/// True if IsClientServer
		/// </summary>
		public bool IsClientServer
		{
			// When true, the model loads its data only after a connection succeeds, either from
			// the arguments or through the Connect dialog.
			get
			{
				return isClientServer;
			}
			set
			{
				isClientServer = value;
			}
		}

		/// <summary>
		/// True if Display splash or not
		/// </summary>
		public bool IsSplashScreen
		{
			get
			{
				return isSplashScreen;
			}
			set
			{
				isSplashScreen = value;
			}
		}

		/// <summary>
		/// DisplayView
		/// </summary>
		public bool DisplayViews
		{
			// When false, startup shows no theme, splash, security dialog or main window and,
			// after initialisation, only connects the model to the database.
			get
			{
				return displayView;
			}
			set
			{
				displayView = value;
			}
		}

		/// <summary>
		/// IViewManager
		/// </summary>
		public IViewFactory ViewManager
		{
			get
			{
				// Resolved lazily from the kernel under the component name of the view factory on
				// first read, then reused; it depends on Kernel, so the container must hold that
				// registration before this is read.
				if (viewManager == null)
					viewManager = Kernel.Resolve<IViewFactory>(MvpLabelComponent.ViewFactory);
				return viewManager;
			}
		}

		/// <summary>
		/// Kernel
		/// </summary>
		public IKernel Kernel
		{
			get
			{
				// Taken from the MvpKernel singleton on first read and cached, so every AppData
				// shares the one container.
				if (kernel == null)
					kernel = MvpKernel.GetInstance().Kernel;
				return kernel;
			}
		}

		/// <summary>
		/// Nom de l'application
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				name = value;
			}
		}

		/// <summary>
		/// Nom du Manufacturer
		/// </summary>
		public string Manufacturer
		{
			get
			{
				return manufacturer;
			}

			set
			{
				manufacturer = value;
			}
		}

		/// <summary>
		/// Trial License
		/// </summary>
		public bool TrialLicenseEnabled
		{
			get
			{
				return trialLicenseEnabled;
			}

			set
			{
				trialLicenseEnabled = value;
			}
		}

		/// <summary>
		/// Cloud License
		/// </summary>
		public bool CloudLicenseEnabled
		{
			get
			{
				return cloudLicenseEnabled;
			}

			set
			{
				cloudLicenseEnabled = value;
			}
		}

		/// <summary>
		/// Local License
		/// </summary>
		public bool OfflineLicenseEnabled
		{
			get
			{
				return offlineLicenseEnabled;
			}

			set
			{
				offlineLicenseEnabled = value;
			}
		}

		/// <summary>
		/// Fingerprint License
		/// </summary>
		public bool FingerprintLicenseEnabled
		{
			get
			{
				return fingerprintLicenseEnabled;
			}

			set
			{
				fingerprintLicenseEnabled = value;
			}
		}

		/// <summary>
		/// Starter License
		/// </summary>
		public bool StarterLicenseAllowed
		{
			get
			{
				return starterLicenseAllowed;
			}

			set
			{
				starterLicenseAllowed = value;
			}
		}

		/// <summary>
		/// AppReleaseDate
		/// </summary>
		public DateTime AppReleaseDate
		{
			get
			{
				return appReleaseDate;
			}

			set
			{
				appReleaseDate = value;
			}
		}

		/// <summary>
		/// AppDataDirectory
		/// </summary>
		public PathTools.AppDataDirectoryType AppDataDirectory
		{
			get
			{
				return appDataDirectory;
			}

			set
			{
				appDataDirectory = value;
			}
		}

		/// <summary>
		/// Est-ce que ce poste écrit dans les fichiers de licence
		/// </summary>
		public bool IsLicenseActionWriter
		{
			get
			{
				return isLicenseActionWriter;
			}

			set
			{
				isLicenseActionWriter = value;
			}
		}

		/// <summary>
		/// Est-ce que ce poste lit les fichiers de licence
		/// </summary>
		public bool IsLicenseActionReader
		{
			get
			{
				return isLicenseActionReader;
			}

			set
			{
				isLicenseActionReader = value;
			}
		}

		/// <summary>
		/// SingleInstance
		/// </summary>
		public bool SingleInstance
		{
			// Only takes effect when DisplayViews is also true; the duplicate check asks the user
			// through a message box.
			get
			{
				return singleInstance;
			}

			set
			{
				singleInstance = value;
			}
		}

		/// <summary>
		/// Set Theme un peu plus tard
		/// </summary>
		public bool DelayedSetThemeDevExpress
		{
			// When true, AppStarter applies the DevExpress theme after the IoC and application
			// theme steps instead of before the splash screen.
			get
			{
				return delayedSetThemeDevExpress;
			}

			set
			{
				delayedSetThemeDevExpress = value;
			}
		}
	}
}
