/*
 * Shows the current event's audio streams as rows on a chart and tells the view what each row
 * should play: a live URI or a recorded sequence URL. Bus messages and race-time property changes
 * reach RefreshSession, Refresh and RefreshGraphAndPlay. These recompute the race window and
 * recorded sequences, then decide per row whether to play, stop or wait. Mute, solo and mute-all
 * state sits in mUnMutedStreams, mSoloStream and mIsMuteAll, and every playback decision reads it
 * through IsMute. Rows are addressed by index, their position in the name order built by
 * LoadAudioStreams, so that method must run before any index reaches the view.
 */
using Atom.Core;
using Atom.Media;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Network;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LorroRix.Client.Presenter
{
    public class PresenterAudioPlayer : PresenterBaseWpf<IViewAudioPlayer>, IPresenterAudioPlayer
    {
        private readonly IServiceClientConfig mSrvConfig;
        private readonly IServiceRaceTime mSrvRaceTime;
        private readonly IServiceContextSelector mSrvCtx;
        private readonly IServiceEventSession mSrvEvent;
        /// <summary>
        /// Only its year is compared: ToAxisTime treats any time in year 9999 as an open end and
        /// maps it to mRaceEndTime.
        /// </summary>
        private readonly DateTime mMaxDate = new DateTime(9999, 12, 31);
        private readonly IServiceVideoStream mSrvVideoStream;
        private readonly IServiceCarDriver mSrvCar;
        private readonly IServiceRpcClient mSrvClient;
        /// <summary>
        /// Choices for the x-axis selector, each pairing an axis type with its enum description,
        /// filled once in the constructor.
        /// </summary>
        private readonly ObservableCollection<Tuple<AxisType, string>> mXAxisTypes = new ObservableCollection<Tuple<AxisType, string>>();
        private IServiceRaceItem mSrvRaceItem;
        private string mWorkingMessage;
        private ObservableCollection<AudioGraphItem> mAudioGraphItems = new ObservableCollection<AudioGraphItem>();
        private ICommand mCmdRefresh;
        private ICommand mCmdStartReplayLive;
        private ICommand mCmdStopReplayLive;
        private bool mIsReplayingRecord;
        private bool mIsMuteAll;
        /// <summary>
        /// Audio-type streams of the current event, in event order; graph rows are built from them
        /// in name order, so rows are matched to streams by id, never by position.
        /// </summary>
        private List<VideoStream> mVideoStreams = new List<VideoStream>();
        /// <summary>
        /// May stay null; then no recorded sequence lookup happens and race start falls back to the
        /// session date.
        /// </summary>
        private RaceItem mRaceItem;
        private DateTime mRaceStartTime;
        private DateTime mRaceEndTime;
        /// <summary>
        /// Cancels the delayed replay scheduled by RefreshGraphAndPlay for streams whose start
        /// offset is still in the future.
        /// </summary>
        private CancellationTokenSource mRunoutCts;
        private AxisType mSelectedXAxisType;
        /// <summary>
        /// Guid.Empty means no solo; otherwise only this stream is audible.
        /// </summary>
        private Guid mSoloStream;
        /// <summary>
        /// Streams are muted by default: a stream plays only if its id is listed here, and the list
        /// is persisted through LoadOptions.
        /// </summary>
        private List<Guid> mUnMutedStreams = new List<Guid>();
        private bool mIsVideoStreamServiceAvailable;

        private Session mSession;
        private bool mIsReplayLiveAvailable;
        private bool mIsReplayingLive;
        private Timer mReplayLiveTimer;
        /// <summary>
        /// UTC instant replay-live began; its elapsed time is added to the race-time filter in
        /// CurrentRaceTime and in RefreshGraphAndPlay.
        /// </summary>
        private DateTime mReplayLiveStart;
        private bool mIsPlayingLive;
        /// <summary>
        /// Every sequence shown on the graph after the last RefreshRecordSequences, kept so
        /// AnalyseStream can pick one stream's sequences.
        /// </summary>
        private List<VideoStreamSequence> mRecordSequences = new List<VideoStreamSequence>();

        public PresenterAudioPlayer(
            IViewAudioPlayer aView,
            IServiceClientConfig srvConfig,
            IServiceRaceTime srvRaceTime,
            IServiceContextSelector srvCtx,
            IServiceEventSession srvEvent,
            IServiceVideoStream srvVideoStream,
            IServiceRaceItem srvRaceItem,
            IServiceCarDriver srvCar,
            IServiceRpcClient srvClient)
            : base(aView)
        {
            mSrvConfig = srvConfig;
            mSrvRaceTime = srvRaceTime;
            mSrvCtx = srvCtx;
            mSrvEvent = srvEvent;
            mSrvVideoStream = srvVideoStream;
            mSrvRaceItem = srvRaceItem;
            mSrvCar = srvCar;
            mSrvClient = srvClient;

            // Time of day is the default axis until LoadOptions supplies a saved one.
            mSelectedXAxisType = AxisType.TimeOfTheDay;

            mXAxisTypes.Add(new Tuple<AxisType, string>(
                AxisType.TimeOfTheDay,
                AxisType.TimeOfTheDay.GetEnumDescription()));

            mXAxisTypes.Add(new Tuple<AxisType, string>(
                AxisType.RaceTime,
                AxisType.RaceTime.GetEnumDescription()));

            // Cached so the service-info message handler can detect a flip in availability.
            mIsVideoStreamServiceAvailable = mSrvCtx.IsVideoStreamServiceAvailable;

            mSrvRaceTime.RaceTimeViewModel.PropertyChanged += OnRaceTimeViewModelPropertyChanged;

            // Created stopped; StartReplayLive makes it tick every second, and StopReplayLive or a
            // change of IsReplayLiveAvailable stops it again.
            mReplayLiveTimer = new Timer(OnReplayLiveTimer, null, Timeout.Infinite, Timeout.Infinite);

            SubscribeMvpMsg(MVPMessages.EventChanged);
            SubscribeMvpMsg(MVPMessages.EventChangedUiRefresh);
            SubscribeMvpMsg(MVPMessages.EventGroupChanged, MsgPriority.Before);
            SubscribeMvpMsg(MVPMessages.EventGroupChangedUiRefresh);
            SubscribeMvpMsg(MVPMessages.EventSessionsActivationChanged);
            SubscribeMvpMsg(MVPMessages.EventVideoStreamProcessEnded);
            SubscribeMvpMsg(MVPMessages.EventVideoStreamServiceInfosChanged);
            SubscribeMvpMsg(MVPMessages.EventVideoStreamsChanged);
            SubscribeMvpMsg(MVPMessages.EventVideoStreamSequencesLoaded);
            SubscribeMvpMsg(MVPMessages.EventRaceItemsChanged);
            SubscribeMvpMsg(MVPMessages.EventSessionChanged);
            SubscribeMvpMsg(MVPMessages.EventSessionChangedUiRefresh);
            SubscribeMvpMsg(MVPMessages.EventSettingsChanged);
        }

        public string WorkingMessage
        {
            get { return mWorkingMessage; }
            set
            {
                mWorkingMessage = value;
                OnPropertyChanged("WorkingMessage");
            }
        }

        public ObservableCollection<Tuple<AxisType, string>> XAxisTypes { get { return mXAxisTypes; } }

        /// <summary>
        /// On a real change, the setter re-runs Refresh unless the view is loading options, then
        /// notifies both axis properties and rescales, because ToAxisTime output depends on this
        /// value.
        /// </summary>
        public AxisType SelectedXAxisType
        {
            get { return mSelectedXAxisType; }
            set
            {
                if (mSelectedXAxisType != value)
                {
                    mSelectedXAxisType = value;

                    if (!(View.IsLoadingOptions))
                    {
                        CmdRefresh.Execute(null);
                    }

                    OnPropertyChanged("SelectedXAxisType");
                    OnPropertyChanged("XAxisTypeTitle");

                    View.RefreshScales();
                }
            }
        }

        public string XAxisTypeTitle
        {
            get { return SelectedXAxisType.GetEnumDescription(); }
        }

        public List<Guid> UnMutedStreams { get { return mUnMutedStreams; } }

        /// <summary>
        /// The setter calls ApplyMuteAll every time, even with an unchanged value: true stops all
        /// rows, false replays all rows.
        /// </summary>
        public bool IsMuteAll
        {
            get { return mIsMuteAll; }
            set
            {
                mIsMuteAll = value;
                OnPropertyChanged("IsMuteAll");
                ApplyMuteAll(value);
            }
        }

        public Guid SoloStream { get { return mSoloStream; } set { mSoloStream = value; } }

        /// <summary>
        /// Returns the configured directory only when it exists on disk, otherwise null.
        /// </summary>
        public string VlcLibDirectory
        {
            get
            {
                var lPath = mSrvConfig.ConfigMng.VlcLibDirectory;

                if (!string.IsNullOrEmpty(lPath) && Directory.Exists(lPath))
                {
                    return lPath;
                }

                return null;
            }
        }

        #region Visual properties

        public ObservableCollection<AudioGraphItem> AudioGraphItems
        {
            get { return mAudioGraphItems; }
            set
            {
                mAudioGraphItems = value;
                OnPropertyChanged("AudioGraphItems");
            }
        }

        public DateTime RaceStartTime { get { return mRaceStartTime; } }

        /// <summary>
        /// Race start plus the race-time filter in milliseconds, plus the time elapsed since
        /// replay-live began, mapped through ToAxisTime with no stream offset so the cursor lines
        /// up with the graph data.
        /// </summary>
        public DateTime CurrentRaceTime
        {
            get
            {
                var lTime = mRaceStartTime.AddMilliseconds(mSrvRaceTime.CurrentRaceTimeFilter);
                if (mIsReplayingLive)
                {
                    lTime = lTime.Add(DateTime.UtcNow - mReplayLiveStart);
                }

                return ToAxisTime(lTime, 0);
            }
        }

        public bool IsReplayingRecord
        {
            get { return mIsReplayingRecord; }
            set
            {
                if (mIsReplayingRecord != value)
                {
                    mIsReplayingRecord = value;
                    OnPropertyChanged("IsReplayingRecord");
                }
            }
        }

        /// <summary>
        /// Any change also ends replay-live and stops its timer, so replay-live never outlives its
        /// availability.
        /// </summary>
        public bool IsReplayLiveAvailable
        {
            get { return mIsReplayLiveAvailable; }
            set
            {
                if (mIsReplayLiveAvailable != value)
                {
                    mIsReplayLiveAvailable = value;
                    mIsReplayingLive = false;
                    mReplayLiveTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    OnPropertyChanged("IsReplayLiveAvailable");
                    OnPropertyChanged("IsReplayingLive");
                }
            }
        }

        public bool IsReplayingLive
        {
            get { return mIsReplayingLive; }
            set
            {
                mIsReplayingLive = value;
                OnPropertyChanged("IsReplayingLive");
            }
        }

        public bool IsPlayingLive
        {
            get { return mIsPlayingLive; }
            set
            {
                if (mIsPlayingLive != value)
                {
                    mIsPlayingLive = value;
                    OnPropertyChanged("IsPlayingLive");
                }
            }
        }

        /// <summary>
        /// Only admin users may request a new audio analysis.
        /// </summary>
        public bool IsRefreshAnalysisAllowed { get { return mSrvClient.UserLevel == MvpUserLevel.Admin; } }

        #endregion

        #region Commands

        public ICommand CmdRefresh
        {
            get { return mCmdRefresh ?? (mCmdRefresh = new RelayCommand(ExecuteRefresh)); }
        }

        public ICommand CmdStartReplayLive
        {
            get { return mCmdStartReplayLive ?? (mCmdStartReplayLive = new RelayCommand(ExecuteStartReplayLive)); }
        }

        public ICommand CmdStopReplayLive
        {
            get { return mCmdStopReplayLive ?? (mCmdStopReplayLive = new RelayCommand(ExecuteStopReplayLive)); }
        }

        #endregion

        /// <summary>
        /// Writes fields directly instead of through setters, so loading neither triggers a Refresh
        /// nor starts or stops playback.
        /// </summary>
        public override void LoadOptions(Atom.Core.Persistence.AtomPersistenceData persistenceData)
        {
            var lData = persistenceData as ViewAudioPlayerPersistenceData;
            if (lData != null)
            {
                mSelectedXAxisType = lData.SelectedXAxisType;
                mUnMutedStreams.Clear();
                mUnMutedStreams.AddRange(lData.UnMutedStreams);
                mIsMuteAll = lData.IsMuteAll;
                mSoloStream = lData.SoloStream;

                // The bound axis and mute editors take the loaded values.
                OnPropertyChanged("SelectedXAxisType");
                OnPropertyChanged("XAxisTypeTitle");
                OnPropertyChanged("IsMuteAll");
            }
        }

        /// <summary>
        /// Without the audio-player licence permission the view closes before anything is loaded.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.CanUseAudioPlayer))
                {
                    CloseView();
                    return;
                }

                // Only logs problems with the VLC install and never stops the refresh.
                CheckVlcLibrary();
                LoadAudioStreams();

                // Asks for the recorded sequences of the freshly loaded streams; graph redraw and
                // playback happen in the handler for EventVideoStreamSequencesLoaded.
                mSrvVideoStream.AskGetVideoStreamSequences(mVideoStreams, false);

                OnPropertyChanged("IsVideoStreamProcessEnded");
            }
            catch (Exception e)
            {
                Logger.Error("PresenterAudioPlayer.Refresh() : " + e.Message);
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MVPMessages.EventSessionChanged:
                    case MVPMessages.EventSettingsChanged:
                        RefreshSession(false);
                        break;

                    case MVPMessages.EventVideoStreamSequencesLoaded:
                        RefreshGraphAndPlay(mAudioGraphItems, false);
                        OnPropertyChanged("CurrentRaceTime");
                        break;

                    case MVPMessages.EventGroupChanged:
                        PlayLive(Message.WaitingMessage);
                        break;

                    case MVPMessages.EventSessionsActivationChanged:
                        StopAll();
                        LoadAudioStreams();
                        break;

                    case MVPMessages.EventSessionChangedUiRefresh:
                        RefreshSession(true);
                        break;

                    // Only the current event matters: a different number of audio streams, or a
                    // changed URI, start offset or car number on a known stream, triggers a full
                    // Refresh.
                    case MVPMessages.EventChanged:
                        var lArgsEvtSess = args as WcfMsgSetEvent.Results;
                        if (lArgsEvtSess == null || lArgsEvtSess.Event == null)
                        {
                            return;
                        }
                        if (mSrvCtx.CurrentEventId == lArgsEvtSess.Event.Id)
                        {
                            var lNewEvent = mSrvEvent.EventMng.GetValue(mSrvCtx.CurrentEventId);
                            if (lNewEvent != null
                                && !lNewEvent.VideoStreams.IsNullOrEmpty()
                                && lNewEvent.VideoStreams.Count > 0)
                            {
                                var lNewVidStreams = lNewEvent.VideoStreams.Where(x => x.StreamType == MediaStreamType.Audio).ToList();
                                if (mVideoStreams.Count != lNewVidStreams.Count)
                                {
                                    Refresh();
                                    return;
                                }

                                foreach (var lVidStream in lNewVidStreams)
                                {
                                    var lOldVideoStream = mVideoStreams.FirstOrDefault(x => x.VideoStreamId == lVidStream.VideoStreamId);

                                    if (lOldVideoStream != null
                                        && (lOldVideoStream.VideoStreamUri != lVidStream.VideoStreamUri
                                            || lOldVideoStream.RaceStartTime != lVidStream.RaceStartTime
                                            || lOldVideoStream.CarNumber != lVidStream.CarNumber))
                                    {
                                        Refresh();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                Refresh();
                            }
                        }
                        break;

                    case MVPMessages.EventChangedUiRefresh:
                        Refresh();
                        break;

                    case MVPMessages.EventRaceItemsChanged:
                        // Only fills a missing race item; an existing one is kept until
                        // RefreshSession replaces it.
                        if (mRaceItem == null)
                        {
                            var lArgsGetRaceItems = args as WcfMsgSetRaceItems.Results;
                            if (lArgsGetRaceItems != null)
                            {
                                var lNewRaceItem = lArgsGetRaceItems.RaceItems.FirstOrDefault(x => x.SessionId == mSrvCtx.CurrentSessionId);

                                if (lNewRaceItem == null)
                                {
                                    return;
                                }

                                SetRaceItem(lNewRaceItem);
                            }
                        }
                        break;

                    case MVPMessages.EventGroupChangedUiRefresh:
                        Refresh();
                        break;

                    case MVPMessages.EventVideoStreamsChanged:
                        RefreshSession(true);
                        break;

                    case MVPMessages.EventVideoStreamProcessEnded:
                        RefreshSession(true);
                        break;

                    case MVPMessages.EventVideoStreamServiceInfosChanged:
                        var lERecv = args as WcfMsgGetVideoStreamServiceInfo.Results;
                        // Refreshes when the service's availability differs from the cached flag,
                        // or whenever recording is in progress, so new sequences keep reaching the
                        // graph.
                        if (lERecv != null
                            && (lERecv.Info.IsAvailable != mIsVideoStreamServiceAvailable
                                || mSrvCtx.CurrentVideoStreamRecordingCount > 0))
                        {
                            mIsVideoStreamServiceAvailable = mSrvCtx.IsVideoStreamServiceAvailable;
                            RefreshSession(true);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Error("PresenterAudioPlayer.OnMvpMsgreceived(\"" + message + "\") : " + e.Message);
            }
        }

        public override void CloseView()
        {
            // Stops a pending delayed replay from restarting playback after the view closes.
            if (mRunoutCts != null)
            {
                mRunoutCts.Cancel();
            }

            base.CloseView();
        }

        /// <summary>
        /// Runs on a background task, waits 100 ms, then switches the row to the item's NextUrl
        /// unless the row is muted by then.
        /// </summary>
        public void StreamEndReached(int index)
        {
            Task.Run(() =>
            {
                Thread.Sleep(100);
                if (!IsMute(index))
                {
                    SetStreamUri(index, AudioGraphItems[index].NextUrl);
                }
            });
        }

        /// <summary>
        /// Toggles one row: an unlisted id is added (unmute); a listed id is removed (mute) unless
        /// mute-all is on. After the flip, lUnmuting is true when this call muted the row, which
        /// then stops; an unmuted row plays alone only when no solo is active.
        /// </summary>
        public void Mute(int index)
        {
            if (index >= 0 && index < mAudioGraphItems.Count)
            {
                var lUnmuting = !mUnMutedStreams.Contains(mAudioGraphItems[index].Id);
                if (lUnmuting)
                {
                    mUnMutedStreams.Add(mAudioGraphItems[index].Id);
                }
                else if (!IsMuteAll)
                {
                    mUnMutedStreams.Remove(mAudioGraphItems[index].Id);
                }

                lUnmuting = !lUnmuting;

                if (lUnmuting)
                {
                    View.Stop(index);
                }
                else if (mSoloStream == Guid.Empty)
                {
                    RefreshGraphAndPlay(new AudioGraphItem[] { mAudioGraphItems[index] }, false);
                }

                // Unmuting any row ends mute-all and solo: clearing IsMuteAll replays all rows
                // through ApplyMuteAll, and clearing a solo replays all rows here.
                if (IsMuteAll)
                {
                    mSoloStream = Guid.Empty;
                    IsMuteAll = false;
                }
                else if (mSoloStream != Guid.Empty)
                {
                    mSoloStream = Guid.Empty;
                    RefreshGraphAndPlay(mAudioGraphItems, false);
                    View.RefreshChart();
                }

                // Counts every listed row, recorded or not; the warning appears once more than
                // eight are unmuted, and the row stays unmuted.
                if (!lUnmuting && CountUnMutedStreams(false) > 8)
                {
                    View.DisplayMessage(Message.AccessRefusedTitle, Message.AudioMaxPlugged);
                }

                RefreshMuteStates();
            }
        }

        /// <summary>
        /// Takes a double for the view's sake and truncates it to a row index; an index out of
        /// range counts as muted. With a solo active, every other row is muted, whatever the
        /// unmuted list says.
        /// </summary>
        public bool IsMute(double index)
        {
            if (IsMuteAll)
            {
                return true;
            }

            if (index >= 0 && index < mAudioGraphItems.Count)
            {
                var lId = mAudioGraphItems[(int)index].Id;

                return (mSoloStream == Guid.Empty
                            && !mUnMutedStreams.Contains(lId))
                        || (mSoloStream != Guid.Empty
                            && mSoloStream != lId);
            }

            return true;
        }

        public bool IsSolo(double index)
        {
            return index >= 0 && index < mAudioGraphItems.Count && mAudioGraphItems[(int)index].Id == mSoloStream;
        }

        /// <summary>
        /// Under mute-all, the solo choice is stored and clearing IsMuteAll replays all rows, so
        /// the solo alone is heard. Otherwise enabling solo stops every other row and plays the
        /// chosen one, and disabling it replays all rows.
        /// </summary>
        public void Solo(int index, bool isSolo)
        {
            if (index >= 0 && index < mAudioGraphItems.Count)
            {
                if (IsMuteAll)
                {
                    mSoloStream = isSolo ? mAudioGraphItems[index].Id : Guid.Empty;
                    IsMuteAll = false;
                }
                else
                {
                    if (isSolo)
                    {
                        foreach (var iItem in AudioGraphItems)
                        {
                            if (iItem.Index != index)
                            {
                                View.Stop(iItem.Index);
                            }
                        }
                        mSoloStream = mAudioGraphItems[index].Id;
                        RefreshGraphAndPlay(new AudioGraphItem[] { mAudioGraphItems[index] }, false);
                    }
                    else
                    {
                        mSoloStream = Guid.Empty;
                        RefreshGraphAndPlay(mAudioGraphItems, false);
                    }

                    View.RefreshChart();
                }

                RefreshMuteStates();
            }
        }

        /// <summary>
        /// Removes the row from the unmuted list so it is treated as muted on the next replay, and
        /// logs the stream name.
        /// </summary>
        public void StreamDoesntStart(int index)
        {
            if (index >= 0 && index < mAudioGraphItems.Count)
            {
                if (mUnMutedStreams.Contains(mAudioGraphItems[index].Id))
                {
                    mUnMutedStreams.Remove(mAudioGraphItems[index].Id);
                }

                View.RefreshChart();

                Logger.Warn("PresenterAudioPlayer.StreamDoesntStart(...) | " + mAudioGraphItems[index].Name + " do not start");
            }
        }

        public void RefreshAnalysis(int index)
        {
            if (index >= 0 && index < mAudioGraphItems.Count)
            {
                View.ShowConfirmationMessage("Do you really want to analyse '" + mAudioGraphItems[index].Name + "' ?\nThis may take some time and impact the application and computer performance.",
                                         confirmation =>
                                         {
                                             if (confirmation)
                                             {
                                                 // index is a graph index (streams sorted by name), so the
                                                 // stream is taken from the graph item, not mVideoStreams.
                                                 var lErr = mSrvVideoStream.AskStartAudioStreamAnalysis(mAudioGraphItems[index].Id);

                                                 if (lErr == Client.IService.Service.VideoStreamErrors.Error)
                                                 {
                                                     View.DisplayMessage(Message.AccessRefusedTitle, "Unable to start '" + mAudioGraphItems[index].Name + "' analysis\n" + mSrvVideoStream.AnalyzeCheckStatus());
                                                 }
                                                 else if (lErr == Client.IService.Service.VideoStreamErrors.NotAvailable)
                                                 {
                                                     View.DisplayMessage(Message.AccessRefusedTitle, "Unable to start '" + mAudioGraphItems[index].Name + "' analysis");
                                                 }
                                             }
                                         }, 32, "Refresh analysis");
            }
        }

        /// <summary>
        /// Checks the configured directory, its plugins subfolder, libvlc.dll with a file version
        /// beginning "3." and libvlccore.dll, logging a warning at the first failure. A missing
        /// version string passes the version check.
        /// </summary>
        private void CheckVlcLibrary()
        {
            try
            {
                var lPath = mSrvConfig.ConfigMng.VlcLibDirectory;

                if (string.IsNullOrEmpty(lPath) || !Directory.Exists(lPath))
                {
                    Logger.Warn("PresenterAudioPlayer.InitializeVlc(...) | Caution : VLC lib directory is null or empty.");
                    return;
                }

                var lDllDir = Path.Combine(lPath, "plugins");
                if (!Directory.Exists(lDllDir))
                {
                    Logger.Warn("PresenterAudioPlayer.InitializeVlc(...) | Caution : VLC plugins directory is null or empty.");
                    return;
                }

                var lDllFile = new FileInfo(Path.Combine(lPath, "libvlc.dll"));
                if (!lDllFile.Exists)
                {
                    Logger.Warn("PresenterAudioPlayer.InitializeVlc(...) | Caution : VLC \"libvlc.dll\" doesn't exist.");
                    return;
                }

                var lDllVersion = FileVersionInfo.GetVersionInfo(lDllFile.FullName);

                if (lDllVersion != null && lDllVersion.FileVersion != null && !lDllVersion.FileVersion.StartsWith("3."))
                {
                    Logger.Warn("PresenterAudioPlayer.InitializeVlc(...) | Caution : VLC background activation needs at least libvlc.dll v3.x or Teldetia's LibVLC version.");
                    return;
                }

                lDllFile = new FileInfo(Path.Combine(lPath, "libvlccore.dll"));
                if (!lDllFile.Exists)
                {
                    Logger.Warn("PresenterAudioPlayer.InitializeVlc(...) | Caution : VLC \"libvlccore.dll\" doesn't exist.");
                }
            }
            catch (Exception e)
            {
                Logger.Error("PresenterAudioPlayer.InitializeVlc() : " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the rows from the current event's audio streams sorted by name, so Index equals
        /// the row's position in that order. Each row takes its car's colour when a car number
        /// matches, ignoring case.
        /// </summary>
        private void LoadAudioStreams()
        {
            mVideoStreams.Clear();
            mAudioGraphItems.Clear();

            var lEvt = mSrvEvent.EventMng.GetValue(mSrvCtx.CurrentEventId);

            if (lEvt != null && !lEvt.VideoStreams.IsNullOrEmpty() && lEvt.VideoStreams.Count > 0)
            {
                mVideoStreams = lEvt.VideoStreams.Where(x => x.StreamType == MediaStreamType.Audio).ToList();

                if (mVideoStreams.Count > 0)
                {
                    var lCars = mSrvCar.GetAllCars(mSrvCtx.CurrentEventId).ToList();

                    foreach (var iStr in mVideoStreams.OrderBy(x => x.VideoStreamName))
                    {
                        var lCarColor = "#808080"; //gray

                        if (!string.IsNullOrEmpty(iStr.CarNumber))
                        {
                            var lCar = lCars.FirstOrDefault(x => x.CarNumber.Equals(iStr.CarNumber, StringComparison.CurrentCultureIgnoreCase));
                            if (lCar != null && !string.IsNullOrEmpty(lCar.Color))
                            {
                                lCarColor = lCar.Color;
                            }
                        }

                        var lItem = new AudioGraphItem()
                        {
                            Id = iStr.VideoStreamId,
                            Index = mAudioGraphItems.Count,
                            Name = iStr.VideoStreamName,
                            Color = lCarColor,
                            Data = new List<AudioGraphValue>(),
                            IsSolo = mSoloStream == iStr.VideoStreamId,
                            IsMute = IsMuteAll || !mUnMutedStreams.Contains(iStr.VideoStreamId),
                        };

                        mAudioGraphItems.Add(lItem);
                    }
                }
            }

            // Walks backwards so RemoveAt does not skip entries; ids of streams no longer in the
            // event are dropped from the unmuted list.
            for (var i = mUnMutedStreams.Count - 1; i >= 0; i--)
            {
                if (!mVideoStreams.Any(x => x.VideoStreamId == mUnMutedStreams[i]))
                {
                    mUnMutedStreams.RemoveAt(i);
                }
            }

            OnPropertyChanged("AudioGraphItems");

            // URIs are assigned only after the view has been initialised for the new rows.
            View.InitializeVlc();

            ResetStreamUris();
        }

        /// <summary>
        /// Reloads session, race item and recorded sequences in that order, because
        /// RefreshRecordSequences and ToAxisTime use the race start and end that RefreshRaceItem
        /// sets. It then replays all rows.
        /// </summary>
        private void RefreshSession(bool refreshScales)
        {
            mSession = mSrvEvent.SessionMng.GetValue(mSrvCtx.CurrentSessionId);

            RefreshRaceItem();

            // Without the service or a positive session id, null is passed, which clears all graph
            // data and record flags.
            if (mIsVideoStreamServiceAvailable && mSrvCtx.CurrentSessionId > 0)
            {
                RefreshRecordSequences(mSrvVideoStream.GetAllVideoStreamSequences());
            }
            else
            {
                RefreshRecordSequences(null);
            }

            if (refreshScales)
            {
                View.RefreshScales();
            }

            View.RefreshMarkers();

            RefreshGraphAndPlay(mAudioGraphItems, false);
        }

        /// <summary>
        /// Iterates a snapshot of the rows, and clears all three playback flags before stopping
        /// each row.
        /// </summary>
        private void StopAll()
        {
            IsReplayingRecord = false;
            IsPlayingLive = false;
            IsReplayingLive = false;

            foreach (var iItem in AudioGraphItems.ToList())
            {
                View.Stop(iItem.Index);
            }
        }

        private void ApplyMuteAll(bool forceStop)
        {
            if (forceStop)
            {
                StopAll();
            }
            else
            {
                RefreshGraphAndPlay(mAudioGraphItems, false);
            }

            RefreshMuteStates();

            View.RefreshChart();
        }

        /// <summary>
        /// A row counts as solo only if mute-all is off. A non-solo row is muted if another row is
        /// solo, mute-all is on, or its id is not in the unmuted list. When no row is left audible,
        /// all playback flags are cleared.
        /// </summary>
        private void RefreshMuteStates()
        {
            var lStop = true;

            foreach (var iItem in AudioGraphItems.ToList())
            {
                iItem.IsSolo = iItem.Id == mSoloStream && !IsMuteAll;
                if (iItem.IsSolo)
                {
                    iItem.IsMute = false;
                }
                else
                {
                    iItem.IsMute = (mSoloStream != Guid.Empty
                                    && !iItem.IsSolo)
                                    || IsMuteAll
                                    || !mUnMutedStreams.Contains(iItem.Id);
                }

                if (!iItem.IsMute)
                {
                    lStop = false;
                }
            }

            if (lStop)
            {
                IsPlayingLive = false;
                IsReplayingRecord = false;
                IsReplayingLive = false;
            }
        }

        /// <summary>
        /// Decides per row what to play from the race-time state. It first cancels any pending
        /// delayed replay, then handles the whole-player cases before looping over the given rows.
        /// Pass all rows to re-evaluate everything or a single row to start just that one.
        /// </summary>
        private void RefreshGraphAndPlay(IEnumerable<AudioGraphItem> playNewRecords, bool forceRefreshRecordSequences)
        {
            if (mRunoutCts != null)
            {
                mRunoutCts.Cancel();
            }

            var lRaceState = mSrvRaceTime.RaceTimeViewModel.RaceTimeState == RaceTimeState.Started;

            // Replay-live is offered only while the race clock is live but not running.
            IsReplayLiveAvailable = mSrvRaceTime.RaceTimeViewModel.IsLive && !lRaceState;

            if (mIsMuteAll)
            {
                StopAll();
                return;
            }

            var lPlay = playNewRecords.ToList();

            // A live, running race plays every unmuted row live. A non-live, stopped clock whose
            // filter lies past the race end does the same.
            if (mSrvRaceTime.RaceTimeViewModel.IsLive && lRaceState)
            {
                PlayLive(null);
                return;
            }
            else if (!mSrvRaceTime.RaceTimeViewModel.IsLive
                && !lRaceState
                && mSrvRaceTime.CurrentRaceTimeFilter > mSrvRaceTime.RaceTimeViewModel.RaceTime)
            {
                PlayLive(Message.WaitingMessage);
                return;
            }

            // Counts only unmuted rows that have recordings, for comparison with the licensed
            // record limit.
            var lPlugged = CountUnMutedStreams(true);
            var lLimit = LicenseInformation.Instance.LimitAudioRecord;

            var lRunoutTime = 0;

            IsPlayingLive = false;

            foreach (var iItem in lPlay)
            {
                var lStr = mVideoStreams.FirstOrDefault(x => x.VideoStreamId == iItem.Id);

                if (lStr == null || IsMute(iItem.Index))
                {
                    View.Stop(iItem.Index);
                    continue;
                }

                // Start position in ms: race-time filter plus the stream's own offset. Example:
                // filter 60000 and offset -65000 give -5000, so this row waits five seconds.
                double lStart = mSrvRaceTime.CurrentRaceTimeFilter + lStr.RaceStartTime;
                if (mIsReplayingLive)
                {
                    lStart += (DateTime.UtcNow - mReplayLiveStart).TotalMilliseconds;
                }

                var lPlayOK = !forceRefreshRecordSequences;
                var lPlaylive = true;

                // Reached only while live: the row gets its live URI and plays without an offset,
                // since View.Play receives -1 when lPlaylive is false.
                if (!lRaceState && mSrvRaceTime.CurrentRaceTimeFilter > mSrvRaceTime.RaceTimeViewModel.RaceTime)
                {
                    SetStreamUri(iItem.Index, lStr.VideoStreamUri);
                    lStart = 0;
                    lPlayOK = true;
                    lPlaylive = false;
                }
                else
                {
                    if (mRaceItem != null)
                    {
                        // PassingTime plus the start position is in ms; dividing by 1000 gives the
                        // Unix seconds used to look up the sequence covering that moment. The
                        // lookup is searched from one hour before to 24 hours after race start,
                        // and shifted two seconds ahead when a refresh is forced.
                        var lStrTime = ((long)(mRaceItem.PassingTime + lStart) / 1000).UnixTimeStampToDateTime();
                        var lRecord = mSrvVideoStream.GetCurrentVideoStreamSequence(lStr.VideoStreamId, lStrTime.AddSeconds(forceRefreshRecordSequences ? 2 : 0), mIsReplayingLive, mRaceStartTime.AddHours(-1), mRaceStartTime.AddHours(24));
                        // A sequence ending within two seconds of the target time is not used;
                        // otherwise the offset into it becomes the start position and its URL
                        // becomes the row's URI.
                        if (lRecord != null && lRecord.EndTime > lStrTime.AddSeconds(2))
                        {
                            var lStartRecord = lStrTime.Subtract(lRecord.StartTime);
                            lStart = lStartRecord.TotalMilliseconds;
                            lPlayOK = true;
                            IsReplayingRecord = true;
                            IsPlayingLive = false;
                            var lNextUrl = mSrvVideoStream.GetSequenceUrl(lRecord);

                            SetStreamUri(iItem.Index, lNextUrl);
                        }
                        else
                        {
                            lPlayOK = false;
                        }
                    }
                }

                // Over the licensed limit while replaying records of a running race, the row is
                // stopped and unmuted, and the loop returns at once, so later rows are left as
                // they were and no delayed replay is scheduled.
                if (lPlayOK && IsReplayingRecord && lRaceState && lPlugged > lLimit)
                {
                    View.Stop(iItem.Index);
                    mUnMutedStreams.Remove(iItem.Id);
                    View.RefreshChart();
                    Logger.Warn("Max limit plugged");
                    View.DisplayMessage(Message.AccessRefusedTitle, "Max limit plugged");
                    return;
                }

                // A negative start means the stream has not begun yet: the row stops and the
                // smallest wait is kept. Example: starts of -3000 and -1500 leave 1500 ms. The
                // int.MinValue check keeps the cast from overflowing.
                if (lStart < 0)
                {
                    View.Stop(iItem.Index);
                    if (lStart > int.MinValue && (lRunoutTime == 0 || -lStart < lRunoutTime))
                    {
                        lRunoutTime = (int)(-lStart);
                    }
                }
                else
                {
                    if (lPlayOK && (lRaceState || mIsReplayingLive))
                    {
                        View.Play(iItem.Index, lPlaylive ? lStart : -1);
                    }
                    else
                    {
                        View.Stop(iItem.Index);
                    }
                }
            }

            // Re-runs this method for all rows once the shortest wait has passed, unless a later
            // call or CloseView cancels it first.
            if (lRunoutTime > 0)
            {
                mRunoutCts = new CancellationTokenSource();
                Task.Delay(lRunoutTime, mRunoutCts.Token).ContinueWith(OnRunoutElapsed);
            }
        }

        /// <summary>
        /// Points every row back at its live URI, leaves record and replay-live modes, and plays
        /// each unmuted row with -1, meaning no offset.
        /// </summary>
        private void PlayLive(string noRecordMessage)
        {
            ResetStreamUris();

            IsReplayingRecord = false;
            IsReplayLiveAvailable = false;
            IsPlayingLive = true;

            foreach (var iItem in mAudioGraphItems.ToList())
            {
                if (!IsMute(iItem.Index))
                {
                    View.Play(iItem.Index, -1);
                }
            }

            RefreshMuteStates();
        }

        /// <summary>
        /// Rows whose stream has no URI get a null URI in the view.
        /// </summary>
        private void ResetStreamUris()
        {
            IsReplayingRecord = false;

            foreach (var iStr in mVideoStreams.ToList())
            {
                var lItem = mAudioGraphItems.FirstOrDefault(x => x.Id == iStr.VideoStreamId);
                if (lItem != null)
                {
                    if (!string.IsNullOrEmpty(iStr.VideoStreamUri))
                    {
                        SetStreamUri(lItem.Index, iStr.VideoStreamUri);
                    }
                    else
                    {
                        View.SetCurrentUri(lItem.Index, null);
                    }
                }
            }
        }

        private void SetStreamUri(int index, string uri)
        {
            if (!string.IsNullOrEmpty(uri))
            {
                View.SetCurrentUri(index, uri);
            }
            else
            {
                View.SetCurrentUri(index, null);
            }
        }

        /// <summary>
        /// Picks the race item of the current session from the session's race items; with no
        /// session, or none found, the race item is cleared.
        /// </summary>
        private void RefreshRaceItem()
        {
            if (mSession != null)
            {
                var lRI = mSrvRaceItem.GetAllRaceItems(mSession.Id)?.FirstOrDefault(x => x.SessionId == mSrvCtx.CurrentSessionId);

                SetRaceItem(lRI);
            }
            else
            {
                SetRaceItem(null);
            }
        }

        /// <summary>
        /// PassingTime is in milliseconds and becomes Unix seconds for the race start; the end adds
        /// the race time. Without a race item, the session date is the start, and a race time under
        /// one second extends the end by the session duration in minutes, or by one hour otherwise.
        /// </summary>
        private void SetRaceItem(RaceItem newRaceItem)
        {
            mRaceItem = newRaceItem;
            if (mRaceItem != null)
            {
                mRaceStartTime = (mRaceItem.PassingTime / 1000).UnixTimeStampToDateTime();
                mRaceEndTime = mRaceStartTime.AddMilliseconds(mSrvRaceTime.RaceTimeViewModel.RaceTime);
            }
            else if (mSession != null)
            {
                mRaceStartTime = mSession.DateSession;
                mRaceEndTime = mRaceStartTime.AddMilliseconds(mSrvRaceTime.RaceTimeViewModel.RaceTime);
                if (mSrvRaceTime.RaceTimeViewModel.RaceTime < 1000)
                {
                    if (mSession.DurationType == DurationType.Duration)
                    {
                        mRaceEndTime = mRaceEndTime.AddMinutes(mSession.SessionDuration);
                    }
                    else
                    {
                        mRaceEndTime = mRaceEndTime.AddHours(1);
                    }
                }
            }

            OnPropertyChanged("CurrentRaceTime");
        }

        /// <summary>
        /// Rebuilds every row's graph data from the given sequences and fills mRecordSequences.
        /// Rows without sequences end up empty, with IsRecord and IsSoundDetected false.
        /// </summary>
        private void RefreshRecordSequences(IEnumerable<VideoStreamSequence> newRecordSequences)
        {
            var lNow = mSrvRaceTime.RaceTimeViewModel.IsLive || mIsReplayLiveAvailable || mSrvCtx.CurrentVideoStreamRecordingCount > 0;
            var lLiveStart = mRaceStartTime;
            if (lLiveStart > DateTime.MinValue)
            {
                lLiveStart = lLiveStart.AddHours(-1);
            }

            mRecordSequences.Clear();

            foreach (var iItem in mAudioGraphItems.ToList())
            {
                iItem.IsRecord = false;
                iItem.IsSoundDetected = false;
                iItem.Data.Clear();
                var lStr = mVideoStreams.FirstOrDefault(x => x.VideoStreamId == iItem.Id);
                if (lStr != null)
                {
                    var lSeqs = newRecordSequences?.Where(x => x.VideoStreamId == iItem.Id).ToList();
                    if (lSeqs != null && lSeqs.Count > 0)
                    {
                        iItem.IsRecord = true;
                        // An item counts as sound-detected when any of its sequences has audio
                        // levels; this chooses the level-based drawing below.
                        iItem.IsSoundDetected = lSeqs.Any(x => !x.AudioLevels.IsNullOrEmpty());

                        VideoStreamSequence lLastSeq = null;

                        // Sequences are taken in start order; a gap after the previous sequence
                        // gets a null point one millisecond past its end, which breaks the drawn
                        // line.
                        foreach (var iRS in lSeqs.OrderBy(x => x.StartTime))
                        {
                            mRecordSequences.Add(iRS);

                            if (lLastSeq != null && iRS.StartTime > lLastSeq.EndTime)
                            {
                                iItem.Data.Add(new AudioGraphValue() { TimeStamp = ToAxisTime(lLastSeq.EndTime.AddMilliseconds(1), lStr.RaceStartTime), Value = null });
                            }

                            // Without audio levels, each sequence is drawn as a flat segment at
                            // the row's own height from its start to its end.
                            if (!iItem.IsSoundDetected)
                            {
                                var lx1 = ToAxisTime(iRS.StartTime, lStr.RaceStartTime);
                                iItem.Data.Add(new AudioGraphValue() { TimeStamp = lx1, Value = iItem.IndexDouble });

                                var lx2 = ToAxisTime(iRS.EndTime, lStr.RaceStartTime);
                                iItem.Data.Add(new AudioGraphValue() { TimeStamp = lx2, Value = iItem.IndexDouble });
                            }
                            else if (!iRS.AudioLevels.IsNullOrEmpty())
                            {
                                foreach (var iLvl in iRS.AudioLevels)
                                {
                                    // A silent level stamped before race start, after removing the
                                    // stream offset, clears everything gathered so far for this
                                    // row, so the drawing begins after the last pre-race silence.
                                    if (iLvl.Level <= 0 && iLvl.TimeStamp.AddMilliseconds(-lStr.RaceStartTime) < mRaceStartTime)
                                    {
                                        iItem.Data.Clear();
                                        continue;
                                    }

                                    // Levels above zero plot at the row's height; silent levels
                                    // add a null point, leaving a gap.
                                    iItem.Data.Add(new AudioGraphValue() { TimeStamp = ToAxisTime(iLvl.TimeStamp, lStr.RaceStartTime), Value = iLvl.Level > 0 ? iItem.IndexDouble : (double?)null });
                                }
                            }

                            lLastSeq = iRS;
                        }
                    }
                }
            }

            OnPropertyChanged("AudioGraphItems");
            View.RefreshChart();
        }

        /// <summary>
        /// Removes the stream's offset in ms, maps year-9999 times to the race end and caps
        /// anything later at the race end. The race-time axis returns the result as is; the
        /// time-of-day axis subtracts the race start's time of day. Example: race start 14:00:00,
        /// point 14:05:30, offset 0 give a time-of-day value of 00:05:30.
        /// </summary>
        private DateTime ToAxisTime(DateTime dateTime, int raceStartTime)
        {
            if (dateTime.Year == mMaxDate.Year)
            {
                dateTime = mRaceEndTime;
            }
            else
            {
                dateTime = dateTime.AddMilliseconds(-raceStartTime);
            }

            if (dateTime > mRaceEndTime)
            {
                dateTime = mRaceEndTime;
            }

            if (SelectedXAxisType == AxisType.RaceTime)
            {
                return dateTime;
            }

            return dateTime.Subtract(mRaceStartTime.TimeOfDay);
        }

        private void OnRaceTimeViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentRaceTime")
            {
                OnPropertyChanged("CurrentRaceTime");
            }
        }

        private void NotifyCurrentRaceTime()
        {
            OnPropertyChanged("CurrentRaceTime");
        }

        private void StartReplayLive()
        {
            IsReplayingLive = true;
            mReplayLiveStart = DateTime.UtcNow;
            mReplayLiveTimer.Change(1000, 1000);
            OnPropertyChanged("CurrentRaceTime");
            RefreshGraphAndPlay(mAudioGraphItems, false);
        }

        private void StopReplayLive()
        {
            IsReplayingLive = false;
            mReplayLiveTimer.Change(Timeout.Infinite, Timeout.Infinite);
            OnPropertyChanged("CurrentRaceTime");
            RefreshGraphAndPlay(mAudioGraphItems, false);
        }

        /// <summary>
        /// Requests analysis of one row's recorded sequences and redraws that row as flat segments
        /// in end-time order, with a null point at each gap, until levels arrive.
        /// </summary>
        private void AnalyseStream(int index)
        {
            var lSequences = mRecordSequences.Where(x => x.VideoStreamId == mAudioGraphItems[index].Id).ToList();

            mSrvVideoStream.AskStartAudioStreamAnalysis(lSequences, false);

            var lItem = mAudioGraphItems[index];
            lItem.Data.Clear();
            lItem.IsSoundDetected = false;

            VideoStreamSequence lLastSeq = null;
            var lStr = mVideoStreams.FirstOrDefault(x => x.VideoStreamId == mAudioGraphItems[index].Id);

            foreach (var iRS in lSequences.OrderBy(x => x.EndTime))
            {
                if (lLastSeq != null && iRS.StartTime > lLastSeq.EndTime)
                {
                    lItem.Data.Add(new AudioGraphValue() { TimeStamp = ToAxisTime(lLastSeq.EndTime.AddMilliseconds(1), lStr.RaceStartTime), Value = null });
                }

                var lx1 = ToAxisTime(iRS.StartTime, lStr.RaceStartTime);
                lItem.Data.Add(new AudioGraphValue() { TimeStamp = lx1, Value = lItem.IndexDouble });

                var lx2 = ToAxisTime(iRS.EndTime, lStr.RaceStartTime);
                lItem.Data.Add(new AudioGraphValue() { TimeStamp = lx2, Value = lItem.IndexDouble });

                lLastSeq = iRS;
            }

            View.RefreshChart();
            View.RefreshMarkers();
        }

        /// <summary>
        /// With countRecord true, only rows that have recordings count. Example: three unmuted
        /// rows, two of them recorded, give 2 with true and 3 with false.
        /// </summary>
        private int CountUnMutedStreams(bool countRecord)
        {
            var lCount = 0;
            foreach (var iItem in mAudioGraphItems)
            {
                if (mUnMutedStreams.Contains(iItem.Id))
                {
                    if (iItem.IsRecord || !countRecord)
                    {
                        lCount++;
                    }
                }
            }

            return lCount;
        }

        #region Commands

        /// <summary>
        /// Fires every second during replay-live so the bound cursor moves with the elapsed replay
        /// time.
        /// </summary>
        private void OnReplayLiveTimer(object obj)
        {
            NotifyCurrentRaceTime();
        }

        private void ExecuteRefresh(object obj)
        {
            Refresh();
        }

        private void ExecuteStartReplayLive(object obj)
        {
            StartReplayLive();
        }

        private void ExecuteStopReplayLive(object obj)
        {
            StopReplayLive();
        }

        /// <summary>
        /// A cancelled delay means a newer decision has already been made, so nothing replays.
        /// </summary>
        private void OnRunoutElapsed(Task obj)
        {
            if (!obj.IsCanceled)
            {
                RefreshGraphAndPlay(mAudioGraphItems, false);
            }
        }

        #endregion
    }
}
