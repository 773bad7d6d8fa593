/*
 * Presenter for a WPF video player view. It resolves the selected video stream of the current
 * event, pushes that stream's URI to the view and starts or stops playback, then shows the player
 * only when the view reports video and no race item has been sent over the network. Most updates
 * go through one chain: SetVideoStreamById sets _currentVideoStream, then runs ApplyVideoStream
 * and InitializeVideoStreams on a background task, which compare and update _currentUri,
 * _isMediaFile, PlayMode and the live and replay flags. MVP messages and view callbacks start this
 * chain again, and they also track the current session's finish race item.
 */
using System.Windows.Input;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Atom.Media;

namespace LorroRix.Client.Presenter;

public partial class PresenterVideoPlayer : PresenterBaseWpf<IViewVideoPlayer>, IPresenterVideoPlayer
{
    #region private member
    private readonly IServiceClientConfig _srvConfig;
    private readonly IServiceRaceTime _srvRaceTime;
    private readonly IServiceContextSelector _srvContext;
    private readonly IServiceEventSession _srvEventSession;
    private IServiceVideoStream _srvVideoStream;
    private IServiceRaceItem _srvRaceItem;
    private string _workingMessage;
    private ICommand _cmdPlay;
    private ICommand _cmdPause;
    private ICommand _cmdStop;
    private ICommand _cmdStartReplayLive;
    private ICommand _cmdStopReplayLive;
    private ICommand _cmdToggleDebug;
    private ICommand _cmdRefresh;
    /// <summary>
    /// Backing field of VideoStreamId; LoadOptions writes it directly, so the stream is only looked
    /// up later, when PlayerInitialized calls SetVideoStreamById.
    /// </summary>
    private Guid _videoStreamId;
    /// <summary>
    /// Stream found for VideoStreamId in the current event; null when nothing is selected, the
    /// event is missing or no video stream matches.
    /// </summary>
    private VideoStream _currentVideoStream;
    private bool _isPlayerVisible = true;
    private bool _isMute;
    private bool _isReplayingRecord;
    /// <summary>
    /// Last URI handed to the view; ApplyVideoStream compares against it so an unchanged source is
    /// not sent again.
    /// </summary>
    private string _currentUri;
    private RaceItem _finishRaceItem;
    private DateTime _finishPassingTime;
    private DateTime _finishRaceTimeEnd;
    private CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// Set by RaceItemViaNetworkSentFinish and cleared by ProjectSelected; while true,
    /// UpdatePlayerVisibility always hides the player.
    /// </summary>
    private bool _raceItemSentViaNetwork;
    private bool _isReplayLiveAvailable;
    private bool _isReplayingLive;
    private DateTime _replayLiveStart;
    private bool _isPlayingLive;
    private string _playMode;
    private bool _isDebugVisible;
    /// <summary>
    /// True when the stream URI has a media file extension; InitializeVideoStreams then stops
    /// playback and shows a banner instead of playing live.
    /// </summary>
    private bool _isMediaFile;
    private Atom.Core.DoUpdateWork _updateWork = new();
    private bool _isPlayerHidden;
    #endregion
    /// <summary>
    /// Initialisiert eine neues Instanz von <see cref="PresenterVideoPlayer"/> mit Verwendung der Dependency-Injection
    /// </summary>
    /// <param name="aView">View die Benutzt werden soll</param>
    /// <param name="srvConfig">Service für die Config-Services</param>
    /// <param name="srvRaceTime">Service für die Dateien-Tabelle</param>
    /// <param name="srvCtx">Service für die Contexten-Tabelle</param>
    /// <param name="srvEvent">Service für die Event-Tabelle</param>
    /// <param name="srvVideoStream">Service für den VideoStream</param>
    /// <param name="srvRaceItem">Service für RaceItems</param>
    public PresenterVideoPlayer(IViewVideoPlayer aView,
        IServiceClientConfig srvConfig,
        IServiceRaceTime srvRaceTime,
        IServiceContextSelector srvCtx,
        IServiceEventSession srvEvent,
        IServiceVideoStream srvVideoStream,
        IServiceRaceItem srvRaceItem
        ) : base(aView)
    {
        // Stores the injected services first, because message handlers and property getters read
        // them as soon as subscriptions are active.
        _srvConfig = srvConfig;
        _srvRaceTime = srvRaceTime;
        _srvContext = srvCtx;
        _srvEventSession = srvEvent;
        _srvVideoStream = srvVideoStream;
        _srvRaceItem = srvRaceItem;

        // Mvp Messages
        SubscribeMvpMsg(Message.EventSelected, MsgPriority.Normal);
        SubscribeMvpMsg(Message.EventChanged, MsgPriority.Normal);
        SubscribeMvpMsg(Message.RaceItemAdded, MsgPriority.Normal);
        SubscribeMvpMsg(Message.RaceItemDeleted, MsgPriority.Normal);
        SubscribeMvpMsg(Message.RaceItemChanged, MsgPriority.Normal);
        // These two messages are registered with MsgPriority.After, while every other subscription
        // uses Normal.
        SubscribeMvpMsg(Message.RaceItemViaNetworkSentFinish, MsgPriority.After);
        SubscribeMvpMsg(Message.ProjectSelected, MsgPriority.After);
        SubscribeMvpMsg(Message.LorroRixConnectionEstablished, MsgPriority.Normal);
        SubscribeMvpMsg(Message.RaceItemRaceTimeChanged, MsgPriority.Normal);
        SubscribeMvpMsg(Message.SessionSelected, MsgPriority.Normal);
        SubscribeMvpMsg(Message.RaceItemsLoadEnded, MsgPriority.Normal);
        SubscribeMvpMsg(Message.RaceItemsPreloaded, MsgPriority.Normal);
    }

    #region IPresenterVideoPlayer member

    public string WorkingMessage
    {
        get => _workingMessage;
        set { _workingMessage = value; OnPropertyChanged(nameof(WorkingMessage)); }
    }

    public IEnumerable<VideoStream> VideoStreams
    {
        get
        {
            // Leading placeholder with Guid.Empty and an empty name, so the list always offers a
            // "no stream" choice, even without an event.
            var empty = new[]
            {
                new VideoStream { VideoStreamId = Guid.Empty, VideoStreamName = string.Empty }
            };

            var @event = _srvEventSession.EventMng.GetValue(_srvContext.CurrentEventId);
            if (@event == null)
                return empty;

            // Keeps only video streams; a null list becomes empty, so an event with two video
            // streams and one other stream yields three entries, placeholder included.
            var onlyStreams = @event.VideoStreams?.Where(v => v.StreamType == LorroRix.StaticData.MediaStreamType.Video).ToArray() ?? [];
            return empty.Concat(onlyStreams);
        }
    }

    public Guid VideoStreamId
    {
        get => _videoStreamId;
        set
        {
            _videoStreamId = value;
            // Setting the id always re-resolves the stream and restarts the background URI check,
            // even if the same id is set again.
            SetVideoStreamById();
            OnPropertyChanged(nameof(VideoStreamId));
        }
    }

    public bool IsMute
    {
        get => _isMute;
        set { _isMute = value; OnPropertyChanged(nameof(IsMute)); }
    }

    public string VlcLibDirectory
    {
        get
        {
            // Returns the configured directory only when it is set and exists on disk; otherwise
            // callers get null.
            string ent = _srvConfig.ConfigMng.VlcLibDirectory;
            if (!string.IsNullOrEmpty(ent) && Directory.Exists(ent))
                return ent;
            return null;
        }
    }

    public bool IsReplayingRecord
    {
        get => _isReplayingRecord;
        set
        {
            if (_isReplayingRecord != value)
            {
                _isReplayingRecord = value;
                OnPropertyChanged(nameof(IsReplayingRecord));
            }
        }
    }

    public bool IsPlayerVisible
    {
        get => _isPlayerVisible;
        set
        {
            if(_isPlayerVisible != value)
            {
                _isPlayerVisible = value;
                OnPropertyChanged(nameof(IsPlayerVisible));
            }
        }
    }

    public bool IsReplayLiveAvailable
    {
        get => _isReplayLiveAvailable;
        set
        {
            if (_isReplayLiveAvailable != value)
            {
                _isReplayLiveAvailable = value;
                // Any change of availability also ends live replay; if the value does not change,
                // IsReplayingLive is left alone.
                IsReplayingLive = false;
                OnPropertyChanged(nameof(IsReplayLiveAvailable));
            }
        }
    }

    public bool IsReplayingLive
    {
        get => _isReplayingLive;
        set
        {
            if (_isReplayingLive != value)
            {
                _isReplayingLive = value;
                OnPropertyChanged(nameof(IsReplayingLive));
            }
        }
    }

    public bool IsPlayingLive
    {
        get => _isPlayingLive;
        set
        {
            if (_isPlayingLive != value)
            {
                _isPlayingLive = value;
                OnPropertyChanged(nameof(IsPlayingLive));
            }
        }
    }

    public string PlayMode
    {
        get => _playMode;
        set
        {
            _playMode = value;
            OnPropertyChanged(nameof(PlayMode));
        }
    }

    public string CurrentUri
    {
        get => _currentUri;
        set
        {
            _currentUri = value;
            OnPropertyChanged(nameof(CurrentUri));
        }
    }

    public bool IsDebugVisible
    {
        get => _isDebugVisible;
        set
        {
            if (_isDebugVisible != value)
            {
                _isDebugVisible = value;
                OnPropertyChanged(nameof(IsDebugVisible));
            }
        }
    }

    public ICommand CmdPlay
    {
        // Created once on first access; play, pause and stop can always execute.
        get { return _cmdPlay ?? (_cmdPlay = new RelayCommand(OnPlay, mf => true)); }
    }

    public ICommand CmdPause
    {
        get { return _cmdPause ?? (_cmdPause = new RelayCommand(OnPause, mf => true)); }
    }

    public ICommand CmdStop
    {
        get { return _cmdStop ?? (_cmdStop = new RelayCommand(OnStop, mf => true)); }
    }

    public ICommand CmdStartReplayLive
    {
        get { return _cmdStartReplayLive ?? (_cmdStartReplayLive = new RelayCommand(OnStartReplayLive)); }
    }

    public ICommand CmdStopReplayLive
    {
        get { return _cmdStopReplayLive ?? (_cmdStopReplayLive = new RelayCommand(OnStopReplayLive)); }
    }

    public ICommand CmdToggleDebug
    {
        get { return _cmdToggleDebug ?? (_cmdToggleDebug = new RelayCommand(OnToggleDebug)); }
    }

    public ICommand CmdRefresh
    {
        get { return _cmdRefresh ?? (_cmdRefresh = new RelayCommand(OnRefresh)); }
    }

    #endregion IPresenterVideoPlayer member

    #region IPresenter member

    public override void LoadOptions(AtomPersistenceData persistenceData)
    {
        if (persistenceData is ViewVideoPlayerPersistenceData data)
        {
            IsMute = data.IsMute;
            // Writes the field instead of the property, so loading options does not trigger a
            // stream lookup or playback.
            _videoStreamId = data.SelectedVideoStream;
        }
    }

    public override void Refresh()
    {
        try
        {
            // Errors are logged and swallowed, so a failing race item lookup does not reach the
            // message handler that calls Refresh.
            UpdateFinishCrossingRaceItem();
        }
        catch (Exception ex) { Logger.Error("Exception " + ex.Message); }
    }

    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            switch (message)
            {
                case (Message.RaceItemAdded):
                case (Message.RaceItemDeleted):
                case (Message.RaceItemChanged):
                    // Race item changes reload the current stream without keeping the title text
                    // in PlayMode.
                    InitializeVideoStreams(false);
                    break;

                case (Message.RaceItemsPreloaded):
                    // Calls the string overload directly, skipping the cancel and _updateWork
                    // step, and shows this text as PlayMode.
                    InitializeVideoStreams("Loading upload entries ...");
                    break;

                case (Message.EventSelected):
                    // Playback stops and the list is re-raised before the new event's stream is
                    // chosen, so the view never keeps a stream of the old event.
                    CmdStop.Execute(null);
                    OnPropertyChanged(nameof(VideoStreams));
                    // Clearing first means an event without video streams ends with no stream
                    // selected.
                    VideoStreamId = Guid.Empty;
                    var selectedEvent = _srvEventSession.EventMng.GetValue(_srvContext.CurrentEventId);
                    // Picks the event's first video stream; if none has the video type, the id
                    // stays Guid.Empty.
                    if (selectedEvent != null && !selectedEvent.VideoStreams.IsNullOrEmpty() && selectedEvent.VideoStreams.Count > 0)
                        VideoStreamId = selectedEvent.VideoStreams.FirstOrDefault(obj => obj.StreamType == LorroRix.StaticData.MediaStreamType.Video)?.VideoStreamId ?? Guid.Empty;
                    break;

                case (Message.SessionSelected):
                    ApplyVideoStream();
                    UpdateFinishCrossingRaceItem();
                    InitializeVideoStreams(false);
                    break;

                case (Message.EventChanged):

                    // A missing payload or event leaves the handler at once.
                    var ev = args as WcfMsgSetEvent.Results;
                    if (ev?.Event == null)
                        return;

                    // Changes to events other than the current one are ignored.
                    if (_srvContext.CurrentEventId != ev.Event.Id)
                        break;

                    OnPropertyChanged(nameof(VideoStreams));
                    if (VideoStreamId == Guid.Empty)
                        break;

                    var changedEvent = _srvEventSession.EventMng.GetValue(_srvContext.CurrentEventId);
                    if (changedEvent == null || changedEvent.VideoStreams.IsNullOrEmpty() || changedEvent.VideoStreams.Count <= 0)
                        break;

                    var videoStream = changedEvent.VideoStreams.FirstOrDefault(IsSelectedStream);
                    // Skips the reload when a stream is already current and either the selected
                    // stream no longer exists or both its URI and RaceStartTime equal what the
                    // view plays.
                    if (_currentVideoStream != null && (videoStream == null || (View.VideoStreamUri == videoStream.VideoStreamUri && _currentVideoStream.RaceStartTime == videoStream.RaceStartTime)))
                        break;

                    //VideoUri muss neu geholt werden wenn geändert
                    SetVideoStreamById();
                    break;

                case (Message.RaceItemViaNetworkSentFinish):
                    _raceItemSentViaNetwork = true;
                    // The flag hides the player; visibility is updated through the dispatcher.
                    RefreshPlayerVisibility();
                    break;

                case (Message.ProjectSelected):
                    _raceItemSentViaNetwork = false;
                    string projectName = args as string;
                    if (string.IsNullOrEmpty(projectName))
                        break; 

                    // Only the default project refreshes visibility right away; other projects
                    // just clear the network flag.
                    if (projectName == (CConst.DefaultLorroRixProject))
                        RefreshPlayerVisibility();

                    break;

                case (Message.LorroRixConnectionEstablished):
                case (Message.RaceItemRaceTimeChanged):
                    Refresh();
                    break;

                case (Message.RaceItemsLoadEnded):
                    // The payload is used only while no finish item is known, so a finish found
                    // earlier by session lookup is not overwritten.
                    if (_finishRaceItem == null)
                    {
                        var result = args as WcfMsgSetRaceItems.Results;
                        var lastFinish = result?.RaceItems.FirstOrDefault(ri => ri.ItemType == LorroRix.StaticData.ItemType.RaceFinished);
                        if (lastFinish != null)
                        {
                            SetFinishCrossingRaceItem(lastFinish);
                        }
                    }
                    // A race item added or changed arrives under this same name, so the streams
                    // are reloaded as for RaceItemAdded/RaceItemChanged.
                    InitializeVideoStreams(false);
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Exception " + ex.Message);
        }
    }

    public override void CloseView()
    {
        // Cancels any pending token source before the base class closes the view.
        _cancellationTokenSource?.Cancel();
        base.CloseView();
    }

    #endregion IPresenter member

    #region IViewVideoPlayer member

    public void PlayerInitialized()
    {
        // The view is ready, so the stream stored by LoadOptions or chosen earlier can now be
        // applied.
        SetVideoStreamById();
    }

    public void VideoPlaying()
    {
        RefreshPlayerVisibility();
    }

    public void VideoEndReached() // Ende der Medien im Playlist
    {
        // Marks the end of the list before the background check decides whether to reload.
        PlayMode = Message.ListEnded;
        // Medium erneut holen zum Prüfen, ob neue Datei angekommen
        Task.Run(CheckVideoStreamAvailable);
    }

    #endregion IViewVideoPlayer member

    #region private method

    /// <summary>
    /// Prüft, ob VLC/libvlc im lib-Verzeichnis vorhanden ist
    /// </summary>
    void CheckVlcLibDirectory()
    {
        // Checks run in order and stop at the first failure with a warning: directory set and
        // present, plugins subfolder, libvlc.dll, its file version, then libvlccore.dll.
        try
        {
            string vlcLibDirectory = _srvConfig.ConfigMng.VlcLibDirectory;
            if (string.IsNullOrEmpty(vlcLibDirectory) || !Directory.Exists(vlcLibDirectory))
            {
                Logger.Warn("VideoRace-Projekt: VLC-Verzeichnis nicht (mehr) angegeben.");
                return;
            }

            const string pluginsDirectory = "plugins\\";
            if (!Directory.Exists(Path.Combine(vlcLibDirectory, pluginsDirectory)))
            {
                Logger.Warn("VideoRace-Projekt: VLC-Verzeichnis ist ungültig -> fehlendes Unterverzeichnis \"" + pluginsDirectory + "\".");
                return;
            }

            const string libVlcFile = "libvlc.dll";
            FileInfo f = new(Path.Combine(vlcLibDirectory, libVlcFile));
            if (!f.Exists)
            {
                Logger.Warn("VideoRace-Projekt: VLC-Verzeichnis ist ungültig -> fehlende Datei \"" + libVlcFile + "\".");
                return;
            }
            FileVersionInfo vi = FileVersionInfo.GetVersionInfo(f.FullName);
            // A missing version string passes; only a version that does not begin with "3." is
            // rejected.
            if (vi?.FileVersion != null && !vi.FileVersion.StartsWith("3."))
            {
                Logger.Warn("VideoRace-Projekt: VLC-Verzeichnis nicht v3.");
                return;
            }

            const string libVlcCoreFile = "libvlccore.dll";
            f = new FileInfo(Path.Combine(vlcLibDirectory, libVlcCoreFile));
            if (!f.Exists)
            {
                Logger.Warn("VideoRace-Projekt: VLC-Verzeichnis passt nicht -> fehlt \"" + libVlcCoreFile + "\".");
            }
        }
        catch (Exception ex) { Logger.Error("Exception " + ex.Message); }
    }

    /// <summary>
    /// Initialisierung der Mediendateien mit erneutem Play
    /// </summary>
    /// <param name="raceItemModified">Playlist muss angepasst werden wegen Anpassung</param>
    void InitializeVideoStreams(bool raceItemModified)
    {
        // The cancel runs before every reload; the reload itself goes through
        // _updateWork.DoWorkIfNotUpdating, which every call of this overload shares.
        _cancellationTokenSource?.Cancel();
        _updateWork.DoWorkIfNotUpdating(() => ReloadVideoStreams(raceItemModified));
    }

    /// <summary>
    /// Re-applies the selected stream and plays it again; after a race item change the title shown
    /// is kept.
    /// </summary>
    void ReloadVideoStreams(bool raceItemModified) => InitializeVideoStreams(raceItemModified ? PlayMode : string.Empty);

    /// <summary>
    /// Initialisierung der Mediendateien mit erneutem Play und Anzeige der Titel-Meldung
    /// </summary>
    /// <param name="vehicle">Mitteilung im Titel</param>
    void InitializeVideoStreams(string vehicle)
    {
        // The URI is applied first so that _isMediaFile is current before the play or stop branch
        // is chosen.
        ApplyVideoStream();
        IsReplayingRecord = false;
        // If availability was already false, IsReplayingLive keeps its value; StartReplayLive
        // depends on this to stay in replay mode after this call.
        IsReplayLiveAvailable = false;
        if (_isMediaFile)
        {
            CmdStop.Execute(null);
            IsPlayingLive = false;
            PlayMode = Message.CallBanner;
            return;
        }

        // The argument reaches OnPlay, where it is converted to a double for View.Play.
        CmdPlay.Execute(-1);
        IsPlayingLive = true;
        // Turns a null text into an empty string, so PlayMode is never null here; for example
        // "Loading upload entries ..." is shown as is.
        PlayMode = string.Empty + (vehicle ?? string.Empty);
    }

    /// <summary>
    /// Stoppt die Wiedergabe und leert die Anzeige
    /// </summary>
    /// <param name="vehicle">Fahrzeugnummer</param>
    void ShowNoMedia(string vehicle)
    {
        // Clears every playback flag and the URI, so after this call the view has no source and no
        // live or replay state.
        IsReplayingRecord = false;
        CmdStop.Execute(null);
        CurrentUri = null;
        View.SetVideoUri(null, string.Empty);
        IsPlayingLive = false;
        IsReplayLiveAvailable = false;
        PlayMode = string.Empty + (vehicle ?? string.Empty);
    }

    /// <summary>
    /// Initialisierung der Mediendateien für vorhenden und gültigen Medienname
    /// </summary>
    void ApplyVideoStream()
    {
        // A stream without a URI is handled the same as no stream: the view is cleared.
        if (_currentVideoStream != null && !string.IsNullOrEmpty(_currentVideoStream.VideoStreamUri))
        {
            if (_currentVideoStream.VideoStreamUri != _currentUri)
            {
                // Only a changed URI is sent, which avoids reloading a source that is already
                // playing.
                SetVideoUri(_currentVideoStream.VideoStreamUri);
            }
            // Recomputed on every call, including when the URI did not change.
            _isMediaFile = (MediaHelper.IsMediaFileExtension(_currentVideoStream.VideoStreamUri));
        }
        else
        {
            CurrentUri = null;
            View.SetVideoUri(null, string.Empty);
            _isMediaFile = false;
        }
        // Visibility is re-evaluated after every apply, whether a source was set or cleared.
        RefreshPlayerVisibility();
    }

    /// <summary>
    /// Prüft ob eine .avi-Datei (Windows-Medien-DateiExtension) angezeigt wird
    /// </summary>
    /// <param name="fileName">Videodateien-Name</param>
    void SetVideoUri(string fileName)
    {
        if (!string.IsNullOrEmpty(fileName))
        {
            try
            {
                // A name ending in the ".avi" extension shows the format
                // warning and no video.
                if (fileName.ToLowerInvariant().EndsWith(".avi"))
                {
                    CurrentUri = null;
                    View.SetVideoUri(null, Message.MediaFileFormatWarning);
                    return;
                }

                CurrentUri = fileName;
                // Uses _currentVideoStream for the title; ApplyVideoStream, the only caller here,
                // calls this only when that stream is not null.
                View.SetVideoUri(fileName, _currentVideoStream.VideoStreamName);
            }
            finally
            {
                // IsWorking is reset on both paths inside the try, the warning path included.
                IsWorking = false;
            }
        }
        else
        {
            CurrentUri = null;
            View.SetVideoUri(null, string.Empty);
        }
    }

    /// <summary>
    /// Bestimmt den gewählten VideoStream des aktuellen Events
    /// </summary>
    void SetVideoStreamById()
    {
        // Reset first, so an empty id, a missing event or no matching stream all leave no current
        // stream.
        _currentVideoStream = null;
        if (VideoStreamId != Guid.Empty)
        {
            var @event = _srvEventSession.EventMng.GetValue(_srvContext.CurrentEventId);
            if (@event != null && !@event.VideoStreams.IsNullOrEmpty())
                _currentVideoStream = @event.VideoStreams.FirstOrDefault(IsSelectedVideoStream);
        }
        // The view update and playback restart run on a background task; the setter that called
        // this returns before they finish.
        Task.Run(CheckVideoStreamAndSetUri);
    }

    /// <summary>
    /// Bestimmt den Finish-RaceItem der aktuellen Session
    /// </summary>
    void UpdateFinishCrossingRaceItem()
    {
        var idt = _srvContext.CurrentSessionId;
        var ses = _srvEventSession.SessionMng.GetValue(idt);
        if (ses != null)
        {
            // Takes the first RaceFinished item of the current session; a null list gives null.
            var ri = _srvRaceItem.GetAllRaceItems(ses.Id, false)?.FirstOrDefault(obj => obj.ItemType == LorroRix.StaticData.ItemType.RaceFinished);
            SetFinishCrossingRaceItem(ri);
        }
        else
        {
            // Without a session the finish item is cleared.
            SetFinishCrossingRaceItem(null);
        }
    }

    /// <summary>
    /// Setzt den aktuellen Finish-RaceItem und berechnet dessen Zeiten
    /// </summary>
    /// <param name="ri">Aktueller RaceItem</param>
    void SetFinishCrossingRaceItem(RaceItem ri)
    {
        // On null only the item is cleared; the two times keep their previous values.
        _finishRaceItem = ri;
        if (ri != null)
        {
            // Integer division drops the remainder, so a PassingTime of 12345 gives 12 before
            // conversion.
            _finishPassingTime = AtomConverter.UnixTimeStampToDateTime(ri.PassingTime / 1000L, false);
            // End time is the passing time plus the race time in milliseconds; a RaceTime of 90000
            // puts it 90 seconds after the passing time.
            _finishRaceTimeEnd = _finishPassingTime.AddMilliseconds(this._srvRaceTime.RaceTimeViewModel.RaceTime);
        }
    }

    /// <summary>
    /// Aktualisiert die Sichtbarkeit des Players => mit DispatcherInvoke
    /// </summary>
    void RefreshPlayerVisibility()
    {
        ((IViewBaseWpf)View).ViewDispatcher.InvokeAsync(UpdatePlayerVisibility);
    }

    /// <summary>
    /// Startet Replay-Modus: Reload des aktuellen Fahrzeug-Medien
    /// </summary>
    void StartReplayLive()
    {
        // Taking the start time before the reload means InitializeVideoStreams already sees
        // IsReplayingLive as true.
        IsReplayingLive = true;
        _replayLiveStart = (DateTime.UtcNow);
        InitializeVideoStreams(false);
    }

    void StopReplayLive()
    {
        IsReplayingLive = false;
        InitializeVideoStreams(false);
    }

    /// <summary>
    /// Counts the presenters of video player views that replay a record, this one included.
    /// </summary>
    int CountReplayingPresenters()
    {
        var all = ViewManager.GetAllPresenter(Message.PresenterViewVideoPlayer);
        int amount = 0;
        foreach (var pres in all)
        {
            if (pres is IPresenterVideoPlayer t && t.IsReplayingRecord)
            {
                amount++;
            }
        }
        return amount;
    }

    void OnPlay(object param)
    {
        View.Play(Convert.ToDouble(param));
    }

    void OnPause(object param)
    {
        View.Pause();
    }

    void OnStop(object param)
    {
        View.Stop();
        // Stopping changes View.HasVideo, so visibility is re-evaluated.
        RefreshPlayerVisibility();
    }

    void OnStartReplayLive(object param)
    {
        StartReplayLive();
    }

    void OnStopReplayLive(object param)
    {
        StopReplayLive();
    }

    void OnToggleDebug(object param)
    {
        IsDebugVisible = !IsDebugVisible;
    }

    void OnRefresh(object param)
    {
        // The player is hidden and all source state is cleared before re-resolving; since
        // _currentUri is null, ApplyVideoStream sends the URI again even if it did not change.
        IsPlayerVisible = false;
        CurrentUri = null;
        View.SetVideoUri(null, string.Empty);
        _isMediaFile = false;
        SetVideoStreamById();
    }

    /// <summary>
    /// Matches the selected id only for video-type streams; used by the EventChanged handler.
    /// </summary>
    bool IsSelectedStream(VideoStream videoStream) => videoStream.VideoStreamId == VideoStreamId && videoStream.StreamType == LorroRix.StaticData.MediaStreamType.Video;

    void CheckVideoStreamAvailable() // Ende der Medien im Playlist
    {
        // Acts only when the list ended while not playing live; a live stream that ends is left as
        // it is.
        if (!IsPlayingLive)
        {
            CmdStop.Execute(null);
            CurrentUri = null;

            if (IsReplayingLive)
            {
                // Live replay ends, and the reload goes back to the live stream or file.
                IsReplayingLive = false;
                //Streaming nicht mehr aktiv => erneut auf Datei zugreifen
                InitializeVideoStreams(false);
            }
            else if (IsReplayingRecord)
            {
                //Mediendatei kann noch nicht da sein => neu abfragen
                InitializeVideoStreams(true);
            }
        }
    }

    /// <summary>
    /// Same match as IsSelectedStream; used by SetVideoStreamById.
    /// </summary>
    bool IsSelectedVideoStream(VideoStream videoStream) => videoStream.VideoStreamId == VideoStreamId && videoStream.StreamType == LorroRix.StaticData.MediaStreamType.Video;

    void CheckVideoStreamAndSetUri()
    {
        // Runs on the background task from SetVideoStreamById: the URI is applied first, then
        // playback is restarted.
        ApplyVideoStream();
        InitializeVideoStreams(false);
    }

    /// <summary>
    /// Assigns and returns the visibility; the player is shown only when no race item was sent via
    /// the network, it is not hidden and the view reports video.
    /// </summary>
    bool UpdatePlayerVisibility() => IsPlayerVisible = !_raceItemSentViaNetwork && !_isPlayerHidden && View.HasVideo;

    #endregion private method
}
