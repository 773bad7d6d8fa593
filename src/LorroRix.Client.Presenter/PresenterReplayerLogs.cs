/*
 * Presents a WPF view for replaying timing log files into the current session. Refresh builds a
 * fresh ReplayerLogViewModel from the available data streams, the saved replayer settings and the
 * replayer status held by the context selector. The start, pause and stop commands send requests
 * through the replayer service. StartReplay first checks the session's times, the file type and
 * the paths, then saves the settings and packs either file contents or paths into a compressed
 * byte array. Settings are written back to the client config on start and when the view closes.
 */
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;

using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Serializer;
using LorroRix.StaticData;

using System;
using System.Windows.Input;
using System.IO;
using System.Text;
using Atom.Core;



namespace LorroRix.Client.Presenter
{
    public class PresenterReplayerLogs : PresenterBaseWpf<IViewReplayerLogs>
    {
        #region VARIABLES

        /// <summary>
        /// Injected services, set once in the constructor; _srvCtx supplies the session ids and
        /// replayer status that Refresh, StartReplay and the Can... checks read.
        /// </summary>
        private readonly IServiceClientConfig _srvConfig;
        private readonly IServiceReplayerLogs _serviceReplayer;
        private readonly IServiceRaceTime _srvRaceTime;
        private readonly IServiceContextSelector _srvCtx;
        private readonly IServiceTimes _srvTimes;
        private readonly IServiceDataStream _srvDataStream;

        /// <summary>
        /// Backing field for WorkingMessage, the text set at the start of each command while
        /// IsWorking is raised.
        /// </summary>
        private string _workingMessage;

        private ICommand _cmdStartReplay;
        private ICommand _cmdPauseReplay;
        private ICommand _cmdStopReplay;

        /// <summary>
        /// Replaced on every Refresh. The commands and Can... methods read it without a null check,
        /// so Refresh must have run before they are evaluated.
        /// </summary>
        private ReplayerLogViewModel _replayerContext;
        #endregion VARIABLES

        #region CONSTRUCTORS
        public PresenterReplayerLogs(IViewReplayerLogs aView, IServiceClientConfig srvConfig, IServiceReplayerLogs serviceReplayer,
                                     IServiceRaceTime srvRaceTime, IServiceContextSelector srvCtx, IServiceTimes srvTimes,
                                     IServiceDataStream srvDataStream) : base(aView)
        {
            _srvConfig = srvConfig;
            _serviceReplayer = serviceReplayer;
            _srvRaceTime = srvRaceTime;
            _srvCtx = srvCtx;
            _srvTimes = srvTimes;
            _srvDataStream = srvDataStream;

            // Registers for this message so that OnMvpMsgreceived is called when it is published.
            SubscribeMvpMsg(Messages.DisplayReplayDataContext);
        }
        #endregion CONSTRUCTORS

        #region PUBLIC_PROPERTIES
        public ReplayerLogViewModel ReplayerContext
        {
            get { return _replayerContext; }
            // Raises the change notification so a bound view rebinds to a replaced view model, not
            // only to edits inside it.
            set { _replayerContext = value; OnPropertyChanged(nameof(ReplayerContext)); }
        }
        public string WorkingMessage
        {
            get { return _workingMessage; }
            set { _workingMessage = value; OnPropertyChanged(nameof(WorkingMessage)); }
        }
        #endregion PUBLIC_PROPERTIES

        #region COMMANDS

        /// <summary>
        /// Each command is created on first access and cached; its Can... delegate decides whether
        /// the bound control is enabled.
        /// </summary>
        public ICommand CmdStartReplay => _cmdStartReplay ?? (_cmdStartReplay = new RelayCommand(StartReplay, CanStartReplay));
        public ICommand CmdPauseReplay => _cmdPauseReplay ?? (_cmdPauseReplay = new RelayCommand(PauseReplay, CanPauseReplay));
        public ICommand CmdStopReplay => _cmdStopReplay ?? (_cmdStopReplay = new RelayCommand(StopReplay, CanStopReplay));
        #endregion COMMANDS

        #region PUBLIC_METHODS
        public override void Refresh()
        {
            try
            {
                // A new instance each time, so status flags from an earlier display fall back to
                // their defaults before the config and status are applied.
                ReplayerContext = new ReplayerLogViewModel()
                {
                    DataStreamTypes = _srvDataStream.AvailableDataStreams,
                };
                var replayerConfig = _srvConfig.ConfigMng.ReplayerConfig;
                if (replayerConfig != null)
                {
                    ReplayerContext.FileType = replayerConfig.ReplayerTimingType;
                    ReplayerContext.FilePath = replayerConfig.ReplayerLogPath;
                    ReplayerContext.EntryFilePath = replayerConfig.ReplayerEntryPath;
                    ReplayerContext.ConvertPassingToCurrentTimeOfTheDay = replayerConfig.ConvertPassingToCurrentTimeOfTheDay;
                    ReplayerContext.IsReplayWithTimingServer = replayerConfig.IsReplayWithTimingServer;

                    // Only the flag matching the current status is set, e.g. Paused sets IsPaused
                    // and leaves IsStarted and IsStoped at their defaults. This branch runs only
                    // when a saved config exists.
                    if(_srvCtx.CurrentReplayerStatus == ReplayerLogsStatus.Started)
                        ReplayerContext.IsStarted = _srvCtx.CurrentReplayerStatus == ReplayerLogsStatus.Started;
                    else if(_srvCtx.CurrentReplayerStatus == ReplayerLogsStatus.Paused)
                        ReplayerContext.IsPaused = _srvCtx.CurrentReplayerStatus == ReplayerLogsStatus.Paused;
                    else 
                        ReplayerContext.IsStoped = _srvCtx.CurrentReplayerStatus == ReplayerLogsStatus.Stopped;
                }
                // Falls back to the stream type recorded for the current session when there is no
                // saved config or the saved type is Not_Defined; the stored type is cast to
                // EDataStream.
                if (replayerConfig == null || ReplayerContext.FileType == EDataStream.Not_Defined)
                {
                    //We recover type of replayer if it is displayed by default.
                    var dbstreamConfig = _srvDataStream.GetDataStreamConfig(_srvCtx.CurrentSessionId);
                    if (dbstreamConfig != null)
                        ReplayerContext.FileType = (EDataStream)dbstreamConfig.EDataStreamType;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the view can be left with a partly filled
                // context.
                Logger.Error($"{nameof(Refresh)} error : {ex.Message}");
            }
        }
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                // Only this message is handled. Flags are set to true here but the other two are
                // not cleared.
                if (message == Messages.DisplayReplayDataContext)
                {
                    //Get Replayer status
                    switch (_srvCtx.CurrentReplayerStatus)
                    {
                        case ReplayerLogsStatus.Started: ReplayerContext.IsStarted = true; break;
                        case ReplayerLogsStatus.Paused: ReplayerContext.IsPaused = true; break;
                        case ReplayerLogsStatus.Stopped: ReplayerContext.IsStoped = true; break;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error($"{nameof(OnMvpMsgreceived)} error : {ex.Message}");
            }
        }
        public override void CloseView()
        {
            // Saved before the base close so the chosen paths and options are restored by the next
            // Refresh.
            SaveReplayerContext();
            base.CloseView();
        }
        #endregion PUBLIC_METHODS

        #region PRIVATE_METHODS
        /// <summary>
        /// Returns true if the current session already has inter times, or else lap times. Each Ask
        /// call is issued before its matching Get. isFileEnd is the inverse of timing-server mode
        /// and is passed to both getters.
        /// </summary>
        private bool HasSessionTimes()
        {
            var bRes = false;
            var isFileEnd = !ReplayerContext.IsReplayWithTimingServer;
            _srvTimes.AskAllInterTimes(_srvCtx.CurrentSessionId, true, true);
            var interTm = _srvTimes.GetAllInterTimesBySession(_srvCtx.CurrentSessionId, isFileEnd);
            bRes = !interTm.IsNullOrEmpty();
            if (!bRes)
            {
                _srvTimes.AskAllLapTimes(_srvCtx.CurrentSessionId, true, true);
                var lapTm = _srvTimes.GetAllLapTimesBySession(_srvCtx.CurrentSessionId, isFileEnd);
                bRes = !lapTm.IsNullOrEmpty();
            }

            return bRes;
        }
        private byte[] ReadFileContent(string filePath)
        {
            byte[] content = null;
            bool bZipTmpDelete = false;
            // The extension test ignores case, so "log.ZIP" is unzipped too. The archive is
            // extracted under the local app data folder, and the extracted file is read in its
            // place.
            if (Path.GetExtension(filePath).Contains(".zip", StringComparison.InvariantCultureIgnoreCase))
            {
                var resultUnZip = FileHelper.UnzipFile(PathTools.GetApplicationLocalAppDataPath(), filePath, null);
                // Only an extracted copy is marked for deletion. When nothing was extracted,
                // filePath is still the caller's file and the flag stays false.
                bZipTmpDelete = !string.IsNullOrEmpty(resultUnZip.outFile);
                if (!string.IsNullOrEmpty(resultUnZip.outFile))
                    filePath = resultUnZip.outFile;
            }
            // The whole file is read as UTF-8 text, then serialized and compressed into the
            // returned bytes.
            using (StreamReader flog = new StreamReader(filePath, new UTF8Encoding()))
            {
                var fileContent = flog.ReadToEnd();
                if (fileContent != null)
                    content = RcSerializer.Instance.ObjectToByteArrayCompressed(fileContent);
            }

            // Deletes the extracted temporary copy once its content has been read.
            if(bZipTmpDelete && !string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                File.Delete(filePath);

            return content;
        }
        private void SaveReplayerContext()
        {
            // Replaces the whole ReplayerConfig with the current view model values; the status
            // flags are not persisted.
            _srvConfig.ConfigMng.ReplayerConfig = new ReplayerConfig()
            {
                ReplayerLogPath = ReplayerContext.FilePath,
                ReplayerEntryPath = ReplayerContext.EntryFilePath,
                ReplayerTimingType = ReplayerContext.FileType,
                ConvertPassingToCurrentTimeOfTheDay = ReplayerContext.ConvertPassingToCurrentTimeOfTheDay,
                IsReplayWithTimingServer = ReplayerContext.IsReplayWithTimingServer,
            };
        }
        private void StartReplay(object args)
        {
            try
            {
                byte[] replayContent = null;
                // Validation and payload building run only while the replayer is Stopped. From
                // Started or Paused, the code goes straight to AskStartReplay with a null payload.
                if (_srvCtx.CurrentReplayerStatus == ReplayerLogsStatus.Stopped)
                {
                    //Check the session content against the replay mode
                    if (HasSessionTimes())
                    {
                        if (!ReplayerContext.IsReplayWithTimingServer)
                        {
                            View.DisplayMessage("Replayer Logs", "The session already contains times.", ViewMessageType.Warning, null, null);
                            return;
                        }
                    }
                    else if (ReplayerContext.IsReplayWithTimingServer)
                    {
                        View.DisplayMessage("Replayer Logs", "The session contains no times to replay with the timing server.", ViewMessageType.Warning, null, null);
                        return;
                    }
                    if (ReplayerContext.FileType == EDataStream.Not_Defined)
                    {
                        View.DisplayMessage("Replayer Logs", "Please select a file type.", ViewMessageType.Warning, null, null);
                        return;
                    }
                    if (string.IsNullOrEmpty(ReplayerContext.FilePath))
                    {
                        View.DisplayMessage("Replayer Logs", "Please select a log file.", ViewMessageType.Warning, null, null);
                        return;
                    }
                    // Reduces to: the log file must exist unless the type is SwissTiming in
                    // timing-server mode. In that mode FilePath is checked below as a directory.
                    if (ReplayerContext.FileType != EDataStream.SwissTiming || !ReplayerContext.IsReplayWithTimingServer && ReplayerContext.FileType == EDataStream.SwissTiming)
                    {
                        if (!File.Exists(ReplayerContext.FilePath))
                        {
                            View.DisplayMessage("Replayer Logs", "The log file does not exist.", ViewMessageType.Warning, null, null);
                            return;
                        }
                    }
                    // SwissTiming also needs an entry path. In file mode it must be an existing
                    // file; in timing-server mode both paths must be existing directories.
                    if (ReplayerContext.FileType == EDataStream.SwissTiming)
                    {
                        if (string.IsNullOrEmpty(ReplayerContext.EntryFilePath))
                        {
                            View.DisplayMessage("Replayer Logs", "Please select an entry file.", ViewMessageType.Warning, null, null);
                            return;
                        }
                        if (!ReplayerContext.IsReplayWithTimingServer)
                        {
                            if (!File.Exists(ReplayerContext.EntryFilePath))
                            {
                                View.DisplayMessage("Replayer Logs", "The entry file does not exist.", ViewMessageType.Warning, null, null);
                                return;
                            }
                        }
                        else
                        {
                            if (!Directory.Exists(ReplayerContext.FilePath))
                            {
                                View.DisplayMessage("Replayer Logs", "The log directory does not exist.", ViewMessageType.Warning, null, null);
                                return;
                            }
                            if (!Directory.Exists(ReplayerContext.EntryFilePath))
                            {
                                View.DisplayMessage("Replayer Logs", "The entry directory does not exist.", ViewMessageType.Warning, null, null);
                                return;
                            }
                        }
                    }

                    // Settings are saved and IsStarted is set before any file is read, so the
                    // chosen paths persist even if reading stops the start below.
                    SaveReplayerContext();
                    ReplayerContext.IsStarted = true;

                    if (ReplayerContext.FileType == EDataStream.SwissTiming)
                    {
                        if (ReplayerContext.IsReplayWithTimingServer)
                        {
                            // In timing-server mode only the two paths are sent, as a serialized
                            // compressed (log, entry) tuple.
                            var paths = new Tuple<string, string>(ReplayerContext.FilePath, ReplayerContext.EntryFilePath);
                            replayContent = RcSerializer.Instance.ObjectToByteArrayCompressed(paths);
                        }
                        else
                        {
                            // Each file goes through ReadFileContent, so zipped logs or entry
                            // files are accepted here.
                            var logContent = ReadFileContent(ReplayerContext.FilePath);
                            var entryContent = ReadFileContent(ReplayerContext.EntryFilePath);
                            if (logContent == null || entryContent == null)
                            {
                                Logger.Warn("Unable to read the replay log or entry file.");
                                return;
                            }
                            // The entry bytes come first and the log bytes second, the reverse of
                            // the path tuple used in timing-server mode.
                            var contents = new Tuple<byte[], byte[]>(entryContent, logContent);
                            replayContent = RcSerializer.Instance.ObjectToByteArrayCompressed(contents);
                        }
                    }
                    else
                    {
                        // Other stream types send the log text directly; unlike ReadFileContent,
                        // this path does not unzip.
                        using (StreamReader flog = new StreamReader(ReplayerContext.FilePath, new UTF8Encoding()))
                        {
                            var fileContent = flog.ReadToEnd();
                            if (fileContent != null)
                                replayContent = RcSerializer.Instance.ObjectToByteArrayCompressed(fileContent);
                        }
                    }
                }

                WorkingMessage = "Starting replay ...";
                IsWorking = true;
                // In timing-server mode the race clock is stopped before the start request is
                // sent.
                if (ReplayerContext.IsReplayWithTimingServer)
                    _srvRaceTime.StopClock();
                // The file type is sent as its integer enum value alongside the two option flags.
                _serviceReplayer.AskStartReplay(replayContent, (int)ReplayerContext.FileType, ReplayerContext.ConvertPassingToCurrentTimeOfTheDay, ReplayerContext.IsReplayWithTimingServer);
            }
            catch (Exception ex)
            {
                // Clears IsStarted so that CanStartReplay allows another attempt; the finally
                // block lowers IsWorking on every path, including early returns.
                ReplayerContext.IsStarted = false;
                Logger.Error($"{nameof(StartReplay)} error : {ex.Message}");
            }
            finally
            {
                IsWorking = false;
            }
        }
        private bool CanStartReplay(object args)
        {
            // Enabled only when not already started, no data stream session is active (id <= 0)
            // and a session is selected (id > 0).
            return !ReplayerContext.IsStarted && _srvCtx.CurrentDataStreamSessionId <= 0 && _srvCtx.CurrentSessionId > 0;
        }
        private void PauseReplay(object args)
        {
            try
            {
                WorkingMessage = "Pausing replay ...";
                IsWorking = true;
                // The local flag is set before the service request, so the view shows paused even
                // if the request fails.
                ReplayerContext.IsPaused = true;
                _serviceReplayer.AskPauseReplay();
            }
            finally
            {
                IsWorking = false;
            }
        }
        private bool CanPauseReplay(object args)
        {
            // Pause is never offered in timing-server mode; otherwise the same session conditions
            // as start apply.
            return !ReplayerContext.IsReplayWithTimingServer && !ReplayerContext.IsPaused && _srvCtx.CurrentDataStreamSessionId <= 0 && _srvCtx.CurrentSessionId > 0;
        }
        private void StopReplay(object args)
        {
            try
            {
                WorkingMessage = "Stopping replay ...";
                IsWorking = true;
                // As with pause, the flag is set before the service request is made.
                ReplayerContext.IsStoped = true;
                _serviceReplayer.AskStopReplay();
            }
            finally
            {
                IsWorking = false;
            }
        }
        private bool CanStopReplay(object args)
        {
            // Enabled until stopped, under the same session conditions as start and pause.
            return !ReplayerContext.IsStoped && _srvCtx.CurrentDataStreamSessionId <= 0 && _srvCtx.CurrentSessionId > 0;
        }
        #endregion PRIVATE_METHODS
    }
}
