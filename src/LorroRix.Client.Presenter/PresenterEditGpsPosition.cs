/*
 * Edits the live GPS reference point of the session chosen in the context selector. Refresh loads
 * that session's coordinates. The auto-search command subscribes to or unsubscribes from
 * MsgGpsChanged, depending on the AutoCalibration mode. While subscribed, each incoming
 * CoordonneeGps overwrites Latitude and Longitude. Validation sends a modified session copy
 * through AskSetSession only when the coordinates differ from the stored ones, then closes.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.ObjectData;
using System;
using System.Linq;
using System.Windows.Input;
using static LorroRix.Client.Presenter.PresenterMsg;

namespace LorroRix.Client.Presenter
{
	public class PresenterEditGpsPosition: PresenterBaseWpf<IViewEditGpsPosition>, IPresenterEditGpsPosition
	{
		#region [ Attributes ]

		private readonly IServiceContextSelector contextSelectorService;
		private readonly IServiceGpsLivePosition gpsService;
		private readonly IServiceEventSession eventSessionService;
		private readonly IServiceCalculationPosition calculationPositionService;

		private ICommand cmdGpsAutosearch;
		private ICommand cmdValidateGpsAndExit;
		private ICommand cmdCancelGps;

		private double latitude;
		private double longitude;
		private bool autoCalibration;
		private Session currentSession;

		#endregion
		#region [ Constructor ]

		public PresenterEditGpsPosition(IViewEditGpsPosition aView, IServiceContextSelector srvContextSelector, IServiceGpsLivePosition srvGps, IServiceEventSession srvEventSession, IServiceCalculationPosition srvCalculationPosition) : base(aView)
		{
			gpsService= srvGps;
			contextSelectorService= srvContextSelector;
			eventSessionService= srvEventSession;
			calculationPositionService= srvCalculationPosition;
		}

		#endregion
		#region [ Properties ]

		public double Latitude
		{
			get
			{
				return latitude;
			}
			set
			{
				// Rounded to six decimals, so 45.12345678 is stored as 45.123457; Longitude does
				// the same.
				latitude= Math.Round(value,6);
				OnPropertyChanged(nameof(Latitude));
			}
		}

		public double Longitude
		{
			get
			{
				return longitude;
			}
			set
			{
				longitude= Math.Round(value,6);
				OnPropertyChanged(nameof(Longitude));
			}
		}

		public bool Manual
		{
			get
			{
				return !autoCalibration;
			}
		}

		public bool AutoCalibration
		{
			get
			{
				return autoCalibration;
			}
			set
			{
				// Setting the mode does not change the GPS subscription; that happens only when
				// CmdGpsAutosearch runs UpdateGpsSubscription.
				autoCalibration= value;
				OnPropertyChanged(nameof(AutoCalibration));
				OnPropertyChanged(nameof(Manual));
			}
		}

		public ICommand CmdGpsAutosearch
		{
			get
			{
				return cmdGpsAutosearch?? (cmdGpsAutosearch= new RelayCommand(CmdGpsAutosearch_Execute));
			}
		}

		public ICommand CmdValidateGpsAndExit
		{
			get
			{
				return cmdValidateGpsAndExit?? (cmdValidateGpsAndExit= new RelayCommand(CmdValidateGpsAndExit_Execute, CmdValidateGpsAndExit_CanExecute));
			}
		}

		public ICommand CmdCancelGps
		{
			get
			{
				return cmdCancelGps?? (cmdCancelGps= new RelayCommand(CmdCancelGps_Execute));
			}
		}

		#endregion
		#region [ Methods ]

		public override void Refresh()
		{
			try
			{
				// When no session matches the current id, the fields and currentSession keep their
				// earlier values.
				Session session = eventSessionService.GetAllSessions().FirstOrDefault(x=> x.Id== contextSelectorService.CurrentSessionId);

				if(session!= null)
				{
					// The fields are set directly, which bypasses the rounding; the change is
					// announced once the session is kept.
					latitude= session.RefPointLatitudeLive;
					longitude= session.RefPointLongitudeLive;

					currentSession= session;

					OnPropertyChanged(nameof(Latitude));
					OnPropertyChanged(nameof(Longitude));
				}
			}
			catch(Exception ex)
			{
				Logger.Error("PresenterEditGpsPosition.Refresh() : "+ex.Message);
			}
		}
		#endregion
		#region [ Methods ]

		public override void OnMvpMsgreceived(string message, object args)
		{
			try
			{
				if(message== MsgGpsChanged)
				{
					// Incoming coordinates go through the property setters and so are rounded.
					if(args!= null&& args is CoordonneeGps)
					{
						CoordonneeGps coordinate= (CoordonneeGps)args;

						Latitude= coordinate.Latitude;
						Longitude= coordinate.Longitude;

						// Queued on the view dispatcher so that the validate command's CanExecute
						// is evaluated again against the new coordinates.
						View.ViewDispatcher.InvokeAsync(()=> CommandManager.InvalidateRequerySuggested());
					}
				}
			}
			catch(Exception ex)
			{
				Logger.Error($"PresenterEditGpsPosition.OnMvpMsgreceived() : {ex.Message}");
			}
		}

		private void SaveGpsPosition()
		{
			try
			{
				if(GpsChanged())
				{
					// The stored session is not modified; the copy carries the new coordinates to
					// AskSetSession.
					Session sessionCopy= currentSession.CreateWritableCopy<Session>();

					sessionCopy.RefPointLatitudeLive= latitude;
					sessionCopy.RefPointLongitudeLive= longitude;

					eventSessionService.AskSetSession(sessionCopy, true);
				}
			}
			catch(Exception ex)
			{
				Logger.Error($"PresenterEditGpsPosition.CmdGpsAutosearch_Execute() : {ex.Message}");
			}
		}

		private void UpdateGpsSubscription()
		{
			if(Manual)
			{
				UnsubscribeMvpMsg(MsgGpsChanged);
			}
			else
			{
				// Subscribes with MsgPriority.Before while AutoCalibration is on.
				SubscribeMvpMsg(MsgGpsChanged, MsgPriority.Before);
			}
		}

		private bool GpsChanged()
		{
			// Exact comparison against the stored values; with no session loaded it returns false,
			// which keeps validation disabled.
			return currentSession!= null&& (currentSession.RefPointLatitudeLive!= latitude|| currentSession.RefPointLongitudeLive!= longitude);
		}

		private void CmdGpsAutosearch_Execute(object args)
		{
			UpdateGpsSubscription();
		}

		private void CmdValidateGpsAndExit_Execute(object args)
		{
			// The view closes even when nothing changed or the save threw and was logged.
			SaveGpsPosition();
			CloseView();
		}

		private bool CmdValidateGpsAndExit_CanExecute(object args)
		{
			return GpsChanged();
		}

		private void CmdCancelGps_Execute(object args)
		{
			CloseView();
		}
		#endregion
	}
}
