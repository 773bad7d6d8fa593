/*
 * Runs the editor for one event. LoadEvent builds an EventViewModel from the passed Event, or a
 * default "New Event" when none is passed. ShowContextEvent and HideContextEvent attach and detach
 * change handlers, and any edit they catch sets HasChanges. Together with IsWorking, that flag
 * enables the save command. SaveEvent validates through CheckRequirement, sets IsWorking and sends
 * the event to the session service. A MsgEditEventHasChanged reply from this client's own instance
 * then clears both flags and closes the view. Replies about the same event from other instances
 * reload it only while there are no local edits.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ItemInitializer;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static LorroRix.Client.Presenter.PresenterMsg;

namespace LorroRix.Client.Presenter
{
	public class PresenterEditEvent: PresenterBaseWpf<IViewEditEvent>
	{
		#region [ Attributes ]

		private readonly IServiceEventSession eventSessionService;
		private readonly IServiceRpcClient rpcClientService;
		private readonly IServiceTrack trackService;
		private readonly IServiceRaceTime raceTimeService;
		/// <summary>
		/// While this helper reports IsUpdating, AskItemCollectionChanged ignores collection
		/// changes; CheckRequirement routes its AutoRecord resets through it.
		/// </summary>
		private readonly DoUpdateWork updateWork= new DoUpdateWork();

		private Guid contextId;
		private bool hasChanges;
		private EventViewModel currentEvent;
		/// <summary>
		/// Decides whether CheckRequirement runs the duplicate-name check and whether SaveEvent and
		/// CheckRequirement compare against the stored event.
		/// </summary>
		private bool isNewEvent;
		private ICommand cmdSave;

		#endregion

		#region [ Constructor ]

		public PresenterEditEvent(IViewEditEvent aView, IServiceEventSession srvEvent, IServiceRpcClient srvClient, IServiceTrack srvTrack, IServiceRaceTime srvRaceTime): base(aView)
		{
			eventSessionService= srvEvent;
			rpcClientService= srvClient;
			trackService= srvTrack;
			raceTimeService= srvRaceTime;

			SubscribeMvpMsg(MsgEditEventHasChanged, MsgPriority.Normal);
			SubscribeMvpMsg(MsgEditDateEventHasChanged, MsgPriority.Normal);
		}
		#endregion
		#region [ Properties ]

		/// <summary>
		/// The setter raises PropertyChanged even when the value is unchanged.
		/// </summary>
		public bool HasChanges
		{
			get
			{
				return hasChanges;
			}
			set
			{
				hasChanges= value;
				OnPropertyChanged(nameof(HasChanges));
			}
		}

		/// <summary>
		/// TrackList and VideoStreamItemInitializer are computed from currentEvent, so their change
		/// is raised with it.
		/// </summary>
		public EventViewModel CurrentEvent
		{
			get
			{
				return currentEvent;
			}
			set
			{
				currentEvent= value;
				OnPropertyChanged(nameof(CurrentEvent));
				OnPropertyChanged(nameof(TrackList));
				OnPropertyChanged(nameof(VideoStreamItemInitializer));
			}
		}

		/// <summary>
		/// Each read queries the track service again: the default tracks, plus the event's own
		/// track when one exists, sorted by TrackName.
		/// </summary>
		public IEnumerable<Track> TrackList
		{
			get
			{
				List<Track> tracks= new List<Track>();
				tracks.AddRange(trackService.GetAllDefaultTracks());

				if(currentEvent!= null)
				{
					Track eventTrack= trackService.GetEventTrack(currentEvent.Id);

					if(eventTrack!= null)
					{
						tracks.Add(eventTrack);
					}
				}

				return tracks.OrderBy(x=> x.TrackName).ToArray();
			}
		}

		public VideoStreamItemInitializer VideoStreamItemInitializer
		{
			get
			{
				// A new initializer is built on every read, bound to whatever event is current at
				// that moment.
				return new VideoStreamItemInitializer(currentEvent);
			}
		}

		public Dictionary<TimeSpan,string> TimeZoneList
		{
			get
			{
				return DateTimeHelper.GetTimeZones(false);
			}
		}

		public ICommand CmdSave
		{
			get
			{
				// Created once on first access; CmdSave_CanExecute enables it only while there are
				// unsaved edits and no save is pending.
				return cmdSave?? (cmdSave= new RelayCommand(CmdSave_Execute, CmdSave_CanExecute));
			}
		}

		#endregion
		#region [ Public methods ]

		public override void Refresh()
		{
			base.Refresh();

			// Handlers must leave the old view model before LoadEvent replaces it; otherwise edits
			// on the discarded object would still set HasChanges.
			HideContextEvent();

			LoadEvent();
		}
		#endregion
		#region [ Mvp Methods ]
		public override void OnMvpMsgreceived(string message, object args)
		{
			try
			{
				if(message== MsgEditEventHasChanged)
				{
					if(currentEvent== null)
					{
						// No event is loaded, so any pending save state is simply cleared.
						IsWorking= false;
						return;
					}

					WcfMsgSetEvent.Results results= args as WcfMsgSetEvent.Results;

					if(results== null)
					{
						return;
					}

					// A reply carrying this client's InstanceId while IsWorking is set is taken as
					// the acknowledgement of our own save; without IsWorking it is treated like
					// any other update.
					if(results.InstanceId== rpcClientService.InstanceId)
					{
						if(IsWorking== false)
						{
							if(results.Event?.Id== currentEvent?.Id&& !HasChanges)
							{
								Refresh();
							}
						}
						else
						{
							// HasChanges is cleared first so that CloseView skips the discard
							// confirmation.
							HasChanges= false;
							IsWorking= false;

							View.ViewDispatcher.BeginInvoke(()=> CloseView());

							return;
						}
					}
					else
					{
						if(results.Event?.Id== currentEvent?.Id&& hasChanges== false)
						{
							Refresh();
						}
					}
				}
				else if(message== MsgEditDateEventHasChanged)
				{
					// With pending edits, a date change discards them: handlers move from the old
					// view model to a fresh default event, and the editor returns to new-event
					// mode.
					if(hasChanges)
					{
						HideContextEvent();
						isNewEvent= true;
						CurrentEvent= new EventViewModel(null, null)
						{
							Name= "New Event",
							DateEvent= DateTime.Now.Date,
							LocalTimeOffset= DateTime.Now- DateTime.UtcNow,
						};
						ShowContextEvent();

						HasChanges= false;
						IsWorking= false;

						contextId= Guid.Empty;
					}
				}
			}
			catch(Exception ex)
			{
				Logger.Error("PresenterEditEvent.OnMvpMsgreceived() : "+ ex.Message);
			}
		}

		/// <summary>
		/// Declining the confirmation leaves the view open and keeps the edits; both close paths
		/// detach handlers before the base close.
		/// </summary>
		public override void CloseView()
		{
			if(hasChanges)
			{
				View.ShowConfirmationMessage("Pending changes will be discarded!", (result)=>
				{
					if(result== false)
					{
						return;
					}

					HideContextEvent();
					base.CloseView();
				}, (int)MessageBoxImage.Question, "Confirmation");
			}
			else
			{
				HideContextEvent();
				base.CloseView();
			}
		}
		#endregion
		#region [ Methods ]

		private void LoadEvent()
		{
			if(Param== null)
			{
				// LocalTimeOffset is the machine's current UTC offset; on a clock at UTC+2, Now
				// minus UtcNow gives 02:00.
				isNewEvent= true;
				CurrentEvent= new EventViewModel(null, null)
				{
					Name= "New Event",
					DateEvent= DateTime.Now.Date,
					LocalTimeOffset= DateTime.Now- DateTime.UtcNow,
				};
			}
			else
			{
				Event paramEvent= Param as Event;

				if(paramEvent== null)
				{
					isNewEvent= true;
					CurrentEvent= new EventViewModel(null, null)
					{
						Name= "New Event",
						DateEvent= DateTime.Now.Date,
						LocalTimeOffset= DateTime.Now- DateTime.UtcNow,
					};
				}
				else
				{
					isNewEvent= false;

					Track eventTrack= trackService.GetEventTrack(paramEvent.Id);

					// The view model receives the result of CreateWritableCopy together with the
					// track the service currently holds for this event, or null when it has none.
					CurrentEvent= new EventViewModel(paramEvent.CreateWritableCopy<Event>(),eventTrack?.TrackId);
				}
			}

			// Runs for every branch, so the new view model is always watched.
			ShowContextEvent();
		}

		/// <summary>
		/// Streams already in the list are hooked here; streams added later are hooked by
		/// AskItemCollectionChanged.
		/// </summary>
		private void ShowContextEvent()
		{
			if(currentEvent!= null)
			{
				currentEvent.PropertyChanged+= AskItemPropertyChanged;

				if(currentEvent.VideoStreams!= null)
				{
					currentEvent.VideoStreams.CollectionChanged+= AskItemCollectionChanged;

					foreach(VideoStream stream in currentEvent.VideoStreams)
					{
						stream.PropertyChanged+= AskItemPropertyChanged;
					}
				}
			}
		}

		/// <summary>
		/// Mirrors ShowContextEvent; the two calls must stay paired so that each handler is
		/// attached only once.
		/// </summary>
		private void HideContextEvent()
		{
			if(currentEvent!= null)
			{
				currentEvent.PropertyChanged-= AskItemPropertyChanged;

				if(currentEvent.VideoStreams!= null)
				{
					currentEvent.VideoStreams.CollectionChanged-= AskItemCollectionChanged;

					foreach(VideoStream stream in currentEvent.VideoStreams)
					{
						stream.PropertyChanged-= AskItemPropertyChanged;
					}
				}
			}
		}

		/// <summary>
		/// Add and Remove keep per-stream subscriptions in step with the list. Other actions, such
		/// as Replace or Reset, only set HasChanges.
		/// </summary>
		private void AskItemCollectionChanged(object obj, NotifyCollectionChangedEventArgs e)
		{
			if(updateWork.IsUpdating)
			{
				return;
			}

			HasChanges= true;

			if(e.Action== NotifyCollectionChangedAction.Add)
			{
				if(e.NewItems!= null)
				{
					foreach(object newItem in e.NewItems)
					{
						VideoStream addedStream= newItem as VideoStream;

						if(addedStream!= null)
						{
							addedStream.PropertyChanged+= AskItemPropertyChanged;
						}
					}
				}
			}
			else if(e.Action== NotifyCollectionChangedAction.Remove)
			{
				if(e.OldItems!= null)
				{
					foreach(object oldItem in e.OldItems)
					{
						VideoStream removedStream = oldItem as VideoStream;

						if(removedStream!= null)
						{
							removedStream.PropertyChanged-= AskItemPropertyChanged;
						}
					}
				}
			}
		}

		private void AskItemPropertyChanged(object obj, PropertyChangedEventArgs e)
		{
			HasChanges= true;
		}

		/// <summary>
		/// Returns true when there is nothing to save. Otherwise it validates, warns about date or
		/// track changes on an existing event, and sends the event. IsWorking stays true until the
		/// reply message or an exception clears it.
		/// </summary>
		private bool SaveEvent()
		{
			try
			{
				if(hasChanges)
				{
					if(!CheckRequirement())
					{
						return false;
					}

					bool updateSessionsDate= false;

					if(!isNewEvent)
					{
						Event storedEvent= eventSessionService.EventMng.GetValue(currentEvent.Id);

						if(storedEvent!= null&& storedEvent.DateEvent!= currentEvent.DateEvent)
						{
							IList<Session> sessions= eventSessionService.GetAllSessionsByEvent(currentEvent.Id).ToList();

							if(!sessions.IsNullOrEmpty())
							{
								// The user's answer becomes updateSessionsDate, which is passed on
								// to AskSetEvent.
								View.ShowConfirmationMessage($"If you change the date of your event, all your sessions will be truncated.{Environment.NewLine}Your sessions will keep the session hour, but the date of the sessions will be update according the new event date.{Environment.NewLine}All your events data as video streams, laps or participants will be lost!{Environment.NewLine}Would you like save the change?", (result)=>
								{
									updateSessionsDate= result;
								}, (int)MessageBoxImage.Question, "Confirmation");
							}
						}

						Track storedTrack= trackService.GetEventTrack(currentEvent.Id);

						// A track change is only reported to the user; it does not stop the save.
						if(storedTrack!= null&& storedTrack.TrackId!= CurrentEvent.TrackId)
						{
							string trackMessage= $"You change the track of this event.{Environment.NewLine}Your sessions will be reset to the new track selected.{Environment.NewLine}All your sessions data as video streams, laps or participants will be lost.";
							View.DisplayMessage("Track updated.", trackMessage, ViewMessageType.Info);
						}
					}

					IsWorking= true;

					eventSessionService.AskSetEvent(currentEvent.ConvertToEvent(), currentEvent.TrackId, updateSessionsDate, false);
				}

				return true;
			}
			catch(Exception ex)
			{
				Logger.Error("PresenterEditEvent.CmdSave_Execute() : "+ex.Message);

				IsWorking= false;

				return false;
			}
		}

		/// <summary>
		/// Checks run in a fixed order: name, duplicate name for new events (case-insensitive),
		/// track, streams, license limits, then offset. The first failure shows a warning and
		/// returns false.
		/// </summary>
		private bool CheckRequirement()
		{
			if(currentEvent== null)
			{
				return false;
			}

			if(string.IsNullOrEmpty(currentEvent.Name))
			{
				View.DisplayMessage("Error", "Name is mandatory", ViewMessageType.Warning);

				return false;
			}

			if(isNewEvent&& eventSessionService.GetAllEvents().Any(x=> x.Name.Equals(currentEvent.Name, StringComparison.InvariantCultureIgnoreCase)))
			{
				View.DisplayMessage("Error", "An event with the same name already exist", ViewMessageType.Warning);

				return false;
			}

			if(currentEvent.TrackId<= 0)
			{
				View.DisplayMessage("Error", "Track is mandatory", ViewMessageType.Warning);

				return false;
			}

			if(!currentEvent.VideoStreams.IsNullOrEmpty())
			{
				int videoRecordCount= 0;
				int audioRecordCount= 0;

				foreach(VideoStream stream in currentEvent.VideoStreams)
				{
					// Only AutoRecord streams count. Audio streams count as audio and every other
					// type counts as video.
					if(stream.AutoRecord)
					{
						if(stream.StreamType== MediaStreamType.Audio)
						{
							audioRecordCount++;
						}
						else
						{
							videoRecordCount++;
						}
					}

					if(string.IsNullOrWhiteSpace(stream.VideoStreamName))
					{
						View.DisplayMessage("Error", "All Video streams need name", ViewMessageType.Warning);

						return false;
					}
					else if(currentEvent.VideoStreams.Any(x=> x.VideoStreamName== stream.VideoStreamName&& x.VideoStreamId!= stream.VideoStreamId))
					{
						View.DisplayMessage("Error", "Two Video streams have the same name", ViewMessageType.Warning);

						return false;
					}

					if(string.IsNullOrWhiteSpace(stream.VideoStreamUri))
					{
						View.DisplayMessage("Error", "All Video streams need Gstreamer Input", ViewMessageType.Warning);

						return false;
					}
				}

				bool isValid= true;

				if(audioRecordCount> LicenseInformation.Instance.LimitAudioRecord)
				{
					View.DisplayMessage("Error", $"Limit audio record reach ({LicenseInformation.Instance.LimitAudioRecord}).{Environment.NewLine}{audioRecordCount- LicenseInformation.Instance.LimitAudioRecord} or more audio record will be disabled.", ViewMessageType.Warning);

					// The surplus is disabled from the end of the list. With a limit of 2 and 5
					// recording audio streams, the last 3 audio streams lose AutoRecord.
					int audioToDisable= audioRecordCount- LicenseInformation.Instance.LimitAudioRecord;

					for(int i= currentEvent.VideoStreams.Count- 1;i>= 0;i--)
					{
						VideoStream candidate = currentEvent.VideoStreams[i];

						if(candidate!= null&& candidate.StreamType== MediaStreamType.Audio&& candidate.AutoRecord)
						{
							// The index is copied because the lambda would otherwise capture the
							// loop variable i.
							int j= i;

							updateWork.DoWorkIfNotUpdating(()=> currentEvent.VideoStreams[j].AutoRecord= false);

							if(--audioToDisable== 0)
							{
								break;
							}
						}
					}

					isValid= false;
				}

				// Same trimming as for audio, but only streams of type Video are disabled.
				if(videoRecordCount> LicenseInformation.Instance.LimitVideoRecord)
				{
					View.DisplayMessage("Error", $"Limit videos record reach ({LicenseInformation.Instance.LimitVideoRecord}).{Environment.NewLine}{videoRecordCount- LicenseInformation.Instance.LimitVideoRecord} or more video record will be disabled.", ViewMessageType.Warning);

					int videoToDisable= videoRecordCount- LicenseInformation.Instance.LimitVideoRecord;

					for(int i= currentEvent.VideoStreams.Count- 1;i>= 0;i--)
					{
						VideoStream candidate= currentEvent.VideoStreams[i];

						if(candidate!= null&& candidate.StreamType== MediaStreamType.Video&& candidate.AutoRecord)
						{
							int j= i;

							updateWork.DoWorkIfNotUpdating(()=> currentEvent.VideoStreams[j].AutoRecord= false);

							if(--videoToDisable== 0)
							{
								break;
							}
						}
					}

					isValid= false;
				}

				// Exceeding either limit still fails this save after the trimming, so the user has
				// to save again.
				if(!isValid)
				{
					return false;
				}
			}

			if(!isNewEvent)
			{
				Event storedEvent= eventSessionService.EventMng.GetValue(currentEvent.Id);

				if(storedEvent!= null)
				{
					TimeSpan? storedOffset= storedEvent.LocalTimeOffset;
					TimeSpan? currentOffset= currentEvent.LocalTimeOffset;

					// The event's UTC offset is locked while the race time service reports a live
					// session.
					if(storedOffset!= currentOffset&& raceTimeService.RaceTimeViewModel.IsLive)
					{
						View.DisplayMessage("Error", "You can't change UCT because a live session is processing", ViewMessageType.Warning);

						return false;
					}
				}
			}

			return true;
		}

		private void CmdSave_Execute(object args)
		{
			SaveEvent();
		}

		private bool CmdSave_CanExecute(object obj)
		{
			return hasChanges&& !IsWorking;
		}
		#endregion
	}
}
