/*
 * Polls an FTP or SFTP server for timing data files, downloads each new zipped XML version into a
 * local folder and passes its content to the message handling inherited from the base class.
 * Connect checks the configuration, prepares the local folder and retries TryConnect once a second
 * until it succeeds, the retries run out or a stop is requested. It then starts a 10 ms dequeue
 * timer and a background ProcessLoop. Each loop pass reads the entry list, then the full version,
 * then the change files, and waits the configured interval. The readers never call HandleMessage
 * themselves: they enqueue (time, type, XML, version) tuples that the timer drains, so handling
 * runs in one timer callback at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Xml;

using Atom.Core;
using Atom.Mvp;

using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.StaticData;
using LorroRix.DataStream.Impl.Loggers;

using Timer = System.Timers.Timer;

namespace LorroRix.DataStream.Impl.SwissTiming
{
    /// <summary>
    /// Implements IDataStream on top of SwissTimingBase; fields such as _status, _stopping, _fifos
    /// and _internalLogger come from the base, and Connect and Disconnect set them here.
    /// </summary>
    public class SwissTimingDataStream : SwissTimingBase, IDataStream
    {
        private bool _disposed = false;

        private const string ProtocolVersion = "1.0.0";
        
        /// <summary>
        /// Any nonzero value means cancelled; Connect clears it, so a CancelConnect stops only
        /// the Connect in progress.
        /// </summary>
        private long _isCancelled = 0;

        private IDataStreamLogger _logger = null;
        /// <summary>
        /// Replaced by a new client on each TryConnect attempt; ProcessLoop and the readers check
        /// it for null after every await before going on.
        /// </summary>
        private IClientFtp _ftpClient = null;
        /// <summary>
        /// Created once per successful Connect; Disconnect and Dispose cancel it, dispose it and
        /// set it to null, and the timer callback restarts the timer only while it is non-null and
        /// not cancelled.
        /// </summary>
        private CancellationTokenSource _processLoopTaskCancellationSource = null;
        /// <summary>
        /// Kept as a separate field so ProcessLoop and the readers can keep checking cancellation
        /// after Disconnect has set the source to null.
        /// </summary>
        private CancellationToken _processLoopTaskCancellationToken;

        /// <summary>
        /// Filled by the reader methods on the ProcessLoop thread and drained by the timer
        /// callback; Connect replaces it with an empty queue, so items left from an earlier run are
        /// dropped.
        /// </summary>
        private ConcurrentQueue<(DateTime receiveDateTime, string type, string msgData, int versionNumber)> _receivedMsgQueue;

        private Timer _receivedMsgDequeueTimer = null;
        /// <summary>
        /// 0 means idle and 1 means a drain is running; the timer callback claims it with
        /// CompareExchange so overlapping Elapsed calls do nothing.
        /// </summary>
        private int _receivedMsgDequeueTimerSyncPoint = 0;

        private byte[] _readBuffer = new byte[4096];
        private Decoder _readDecoder = Encoding.UTF8.GetDecoder();
        private StringBuilder _readMessageData = new StringBuilder();

        /// <summary>
        /// Taken in Disconnect while it sets _stopping.
        /// </summary>
        private object _syncLock = new object();

        /// <summary>
        /// Raised with Starting on each connection attempt, with the last error on every 10th
        /// failed attempt, with Started or Stopped, and for any status the base class reports
        /// through OnCxStatusChanged.
        /// </summary>
        public event EventHandler<DataStreamStatusEventArgs> ConnectionStatusChanged;

        public IDataStreamLogger Logger => _logger;
        /// <summary>
        /// Hides the base Status member and returns the base _status field directly.
        /// </summary>
        public new DataStreamStatus Status => base._status;

        /// <summary>
        /// Reads the automatic session settings, so a null configuration gives a null filter and
        /// disables them, and builds the logger under a folder named after the event and session.
        /// </summary>
        public SwissTimingDataStream(IDataStreamConfig config, Event ev, Session session, RaceItem raceStart, Guid instanceId, ILorroRixModel mdl) : base(config, ev, session, raceStart, false, instanceId, mdl)
        {
            var cConf = _mdl.ConfigMng.GetValue();
            SessionAutoFilter = cConf?.AutoSessionFilter;
            IsSessionAutoEnabled = cConf?.AutoSessionEnabled ?? false;

            _receivedMsgQueue = new ConcurrentQueue<(DateTime receiveDateTime, string type, string msgData, int versionNumber)>();

            _srvDataStreamBase = _mdl.SrvDataStream;

            // logs dir path creation
            string logsDirPath = Config.LogPath;
            // An empty LogPath falls back to a "DataStreamLogs" folder. A path starting with "."
            // is resolved through PathTools, and any other path is used as given. For example, an
            // empty LogPath with event "E" and session "S" gives the resolved DataStreamLogs
            // folder followed by E/S.
            if (!string.IsNullOrEmpty(logsDirPath))
            {
                if (logsDirPath.StartsWith("."))
                {
                    logsDirPath = PathTools.GetApplicationLocalAppDataPath(logsDirPath);
                }
            }
            else
            {
                logsDirPath = PathTools.GetApplicationLocalAppDataPath("DataStreamLogs");
            }
            logsDirPath = Path.Combine(logsDirPath, LorroRixEvent.Name);
            logsDirPath = Path.Combine(logsDirPath, LorroRixSession.Name);
            _logger = new ZippedFileDataStreamLogger(logsDirPath);
        }

        /// <summary>
        /// Only sets the flag; the Connect retry loop and TryConnect read it between attempts, and
        /// the next Connect clears it again.
        /// </summary>
        public void CancelConnect()
        {
            Interlocked.Increment(ref _isCancelled);
        }

        /// <summary>
        /// Returns null instead of a task when the configuration is not a SwissTimingConfig, fifos
        /// is null, a required FTP setting is missing or invalid, or the connection is cancelled or
        /// never made. Otherwise it returns the task running ProcessLoop, so callers must handle a
        /// null result.
        /// </summary>
        public Task Connect(FifoDataStream fifos)
        {
            var conf = Config as SwissTimingConfig;
            if (conf == null || fifos == null)
            {
                return null;
            }

            // Clears the stop, cancel and error state left by an earlier Disconnect so the same
            // instance can connect again.
            _stopping = false;
            Interlocked.Exchange(ref _isCancelled, 0);
            _hasError = false;
            _errorMsg = null;

            _fifos = fifos;
            _receivedMsgQueue = new ConcurrentQueue<(DateTime receiveDateTime, string type, string msgData, int versionNumber)>();

            if (string.IsNullOrWhiteSpace(conf.FtpServerHostName))
            {
                _internalLogger.Warn("The FtpServerHostName is empty.");
                return null;
            }
            // Only zero and negative ports are rejected here; any larger value goes to the FTP
            // client as is.
            if (conf.FtpServerPortNumber <= 0)
            {
                _internalLogger.Warn("The FtpServerPortNumber is invalid.");
                return null;
            }
            if (string.IsNullOrWhiteSpace(conf.FtpUserName))
            {
                _internalLogger.Warn("The FtpUserName is empty.");
                return null;
            }

            // The readers treat a file already present in this folder as already processed. What
            // CleanLocalDirectory leaves here on each Connect therefore decides which versions are
            // downloaded again.
            var localFolder = conf.LocalReadFilesDirectory;
            if (!Directory.Exists(localFolder))
            {
                Directory.CreateDirectory(localFolder);
            }
            CleanLocalDirectory(localFolder);
            
            // A non-positive TimingRetryGetSession falls back to 1800 retries; with the one-second
            // sleep that is roughly half an hour plus the time the attempts take.
            int tryLimit = (conf != null && conf.TimingRetryGetSession > 0) ? conf.TimingRetryGetSession : 1800;
            int innerTryCount = 0;
            string connectionErrorMsg = null;
            // TryConnect also returns true when a cancellation is pending, so the loop exits on
            // cancel; the check after the loop separates that case from a real connection.
            while (!TryConnect(conf, out connectionErrorMsg))
            {
                innerTryCount++;
                // The count is compared after it is incremented, so the loop makes tryLimit + 1
                // attempts. For example, with tryLimit 3, the fourth failure makes the count 4 > 3
                // and breaks. _stopping is set by a Disconnect from another thread.
                if (innerTryCount > tryLimit || _stopping)
                {
                    break;
                }

                // Reports only every 10th failure, for example after attempts 10, 20 and 30, so a
                // long retry run does not flood listeners with error events.
                if ((innerTryCount % 10) == 0)
                {
                    ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status, connectionErrorMsg, false));
                    connectionErrorMsg = null;
                }

                Thread.Sleep(1000);
            }
            // The loop also ends without a connection when the retries run out or Disconnect is
            // called.
            if (Interlocked.Read(ref _isCancelled) > 0 || innerTryCount > tryLimit || _stopping)
            {
                // Disconnect closes any stream a fake-success attempt left open and reports
                // Stopped before null is returned.
                Disconnect();
                return null;
            }

            _status = DataStreamStatus.Started;
            ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status));

            // The timer is running before the loop starts, so items queued by the first pass are
            // drained.
            InitReceivedMsgDequeueTimer();

            // démarrage du service de lecture
            _processLoopTaskCancellationSource = new CancellationTokenSource();
            _processLoopTaskCancellationToken = _processLoopTaskCancellationSource.Token;
            // If the token is already cancelled, Task.Run does not start ProcessLoop. Otherwise
            // the task completes when ProcessLoop returns, and ProcessLoop catches its own
            // exceptions.
            return Task.Run(async () => await ProcessLoop(), _processLoopTaskCancellationToken);
        }

        /// <summary>
        /// Reports Starting on every call. It closes the stream of the client from the previous
        /// attempt before creating a new one, and returns true without connecting when a
        /// cancellation is pending. Only a client reporting IsConnected after Connect counts as
        /// success.
        /// </summary>
        public bool TryConnect(SwissTimingConfig conf, out string errMsg)
        {
            errMsg = null;

            _status = DataStreamStatus.Starting;
            ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status, "Connection in progress"));

            // look for a cancellation request
            if (Interlocked.Read(ref _isCancelled) > 0)
            {
                return true;    // fake success to exit the connection loop !
            }

            // This can take time, so the cancel flag is checked again afterwards before a new
            // client is built.
            DisconnectStream();

            // retry in case the cancelllation arrives during the disconnection process
            if (Interlocked.Read(ref _isCancelled) > 0)
            {
                return true;    // fake success to exit the connection loop !
            }

            try
            {
                _ftpClient = RcFtpClientFactory.CreateClientFtp(conf);
                _ftpClient.Connect();
                if (_ftpClient.IsConnected)
                {
                    _internalLogger.Info($"Ftp connection to {conf.FtpServerHostName} : {conf.FtpServerPortNumber} done.");
                }
                else
                {
                    // Returned through errMsg so Connect can include it in the status raised on
                    // every 10th failure.
                    errMsg = $"Ftp connection to {conf.FtpServerHostName} : {conf.FtpServerPortNumber} error.";
                    _internalLogger.Error(errMsg);
                    return false;
                }
            }
            catch (Exception ex)
            {
                errMsg = $"Ftp connection to {conf.FtpServerHostName} : {conf.FtpServerPortNumber} error : {ex.Message}";
                _internalLogger.Error(errMsg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each step checks for null, so this is also safe to call when Connect failed or was never
        /// called. Setting _stopping also ends a Connect retry loop running on another thread.
        /// </summary>
        public void Disconnect()
        {
            lock (_syncLock)
            {
                _stopping = true;
            }

            // The timer is torn down before the token is cancelled, so no new drain starts while
            // the loop is stopping.
            ResetReceivedMsgDequeueTimer();

            // arrêt du service de lecture des données
            try
            {
                if (_processLoopTaskCancellationSource != null)
                {
                    // Cancelling makes the Task.Delay in ProcessLoop throw; ProcessLoop logs that
                    // as a warning and ends.
                    _processLoopTaskCancellationSource.Cancel();
                    _processLoopTaskCancellationSource.Dispose();
                    _processLoopTaskCancellationSource = null;
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn($"Disconnect  error : {ex.Message}");
            }

            DisconnectStream();

            _status = DataStreamStatus.Stopped;
            ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false it only marks the instance disposed. Unlike Disconnect, it disposes
        /// the FTP client instead of closing its stream and raises no status event.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_ftpClient != null)
                    {
                        _ftpClient.Dispose();
                    }

                    // arrêt du service de lecture des données
                    if (_processLoopTaskCancellationSource != null)
                    {
                        _processLoopTaskCancellationSource.Cancel();
                        _processLoopTaskCancellationSource.Dispose();
                        _processLoopTaskCancellationSource = null;
                    }

                    // destruction du timer
                    if (_receivedMsgDequeueTimer != null)
                    {
                        _receivedMsgDequeueTimer.Stop();
                        _receivedMsgDequeueTimer.Elapsed -= ReceivedMsgDequeueTimerElapsed;
                        _receivedMsgDequeueTimer.Dispose();
                        _receivedMsgDequeueTimer = null;
                    }
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Lets base-class status changes reach subscribers of this class's ConnectionStatusChanged
        /// event.
        /// </summary>
        protected override void OnCxStatusChanged(DataStreamStatusEventArgs args)
        {
            ConnectionStatusChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Writes only the three codes the readers pass, mapping "ENTRY_LIST_V_" to "Entry"; any
        /// other code, or an empty code or path, is ignored.
        /// </summary>
        protected override void LogMessage(DateTime receiveDateTime, string msgCode, string filePath)
        {
            if (string.IsNullOrWhiteSpace(msgCode) || string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            var msg = string.Empty;
            switch (msgCode)
            {
                case "ENTRY_LIST_V_":
                    msg = "Entry"; 
                    break;
                case "FullVersion":
                    msg = "FullVersion"; 
                    break;
                case "Changes":
                    msg = "Changes"; 
                    break;
                default:
                    return;
            }
          
            Logger.LogDataStream(receiveDateTime, msg, filePath);
        }                         
        
        #region timer gestion

        /// <summary>
        /// Tears down any previous timer first, so a reconnect never leaves two timers draining the
        /// same queue.
        /// </summary>
        private void InitReceivedMsgDequeueTimer()
        {
            ResetReceivedMsgDequeueTimer();

            _receivedMsgDequeueTimerSyncPoint = 0;
            // AutoReset is true, but the callback stops the timer while it drains, so the next 10
            // ms are counted from the end of each drain.
            _receivedMsgDequeueTimer = new Timer(10) // 10 ms
            {
                AutoReset = true
            };
            _receivedMsgDequeueTimer.Elapsed += ReceivedMsgDequeueTimerElapsed;
            _receivedMsgDequeueTimer.Start();
        }

        private void ResetReceivedMsgDequeueTimer()
        {
            if (_receivedMsgDequeueTimer != null)
            {
                try
                {
                    // Unsubscribing before Stop keeps an Elapsed already queued from calling the
                    // handler again; exceptions during teardown are ignored.
                    _receivedMsgDequeueTimer.Elapsed -= ReceivedMsgDequeueTimerElapsed;
                    _receivedMsgDequeueTimer.Stop();
                    _receivedMsgDequeueTimer.Dispose();
                    _receivedMsgDequeueTimerSyncPoint = 0;
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Takes the sync point from 0 to 1, or returns at once if another callback holds it. It
        /// then empties the whole queue before handling, so items queued meanwhile wait for the
        /// next tick. Items are handled in queue order, which for change files is ascending version
        /// order.
        /// </summary>
        private void ReceivedMsgDequeueTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (Interlocked.CompareExchange(ref _receivedMsgDequeueTimerSyncPoint, 1, 0) == 0)
            {
                try
                {
                    _receivedMsgDequeueTimer.Stop();

                    var items = new List<(DateTime receiveDateTime, string type, string msgData, int versionNumber)>();
                    while (_receivedMsgQueue.TryDequeue(out var item))
                    {
                        items.Add(item);
                    }

                    if (items.Count > 0)
                    {
                        foreach (var item in items)
                        {
                            // If HandleMessage throws, the error is logged and the rest of this
                            // already-dequeued batch is not handled.
                            HandleMessage(item.type, item.msgData, item.receiveDateTime, item.versionNumber);
                        }
                    }
                }
                catch (Exception exc)
                {
                    _internalLogger.Error($"{GetType().Name} {nameof(ReceivedMsgDequeueTimerElapsed)} error : {exc.Message}");
                }
                finally
                {
                    // The sync point is released before the restart so the next tick can claim it.
                    // The timer is restarted only while the loop's cancellation source exists and
                    // is not cancelled, so after Disconnect it stays stopped.
                    _receivedMsgDequeueTimerSyncPoint = 0;
                    if (_processLoopTaskCancellationSource != null && !_processLoopTaskCancellationSource.IsCancellationRequested)
                    {
                        _receivedMsgDequeueTimer.Start();
                    }
                }
            }
        }

        #endregion

        #region processp loop

        /// <summary>
        /// The readers catch their own errors, so in practice only cancellation of Task.Delay or a
        /// missing configuration ends the loop through the catch. The method always returns null.
        /// </summary>
        private async Task<object> ProcessLoop()
        {
            try
            {
                var conf = Config as SwissTimingConfig;
                var ftpReadInterval = conf.FtpReadDataInterval;
                var ftpFolderPath = conf.FtpFolderPath;

                while (_ftpClient != null && !_processLoopTaskCancellationToken.IsCancellationRequested)
                {
                    // 1. check Entry_List
                    await ReadEntryList(conf.LocalReadFilesDirectory);
                    // Checked after every step so a Disconnect during a download stops the pass
                    // before the next folder is read.
                    if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) break;

                    // 2. check FullVersion
                    await ReadFullVersion(conf.LocalReadFilesDirectory);
                    if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) break;

                    // 3. check EventChange
                    await ReadChanges(conf.LocalReadFilesDirectory);
                    if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) break;

                    // wait before changing files
                    await Task.Delay(ftpReadInterval, _processLoopTaskCancellationToken);
                    if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) break;
                }

                return null;
            }
            catch (Exception ex)
            {
                _internalLogger.Warn($"{nameof(ProcessLoop)} error : {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Lists the root FTP folder and takes only the highest-versioned entry list. It downloads
        /// that file when it is not already present locally, unzips it and loads it as XML. It then
        /// deletes the older local entry list and queues the XML as an "ENTRY_LIST_V_" message.
        /// </summary>
        private async Task ReadEntryList(string localFolder)
        {
            try
            {
                var conf = Config as SwissTimingConfig;
                string remotePath = string.Empty;
                if (!string.IsNullOrWhiteSpace(conf.FtpFolderPath))
                {
                    remotePath = conf.FtpFolderPath;
                }
                remotePath += "/";

                // With SFTP the pattern is the bare prefix; with FTP it is a wildcard pattern for
                // zip files. Either way, the prefix is checked again below, ignoring case.
                string pattern = conf.UseSFTPProtocol ? $"ENTRY_LIST_V_" : $"ENTRY_LIST_V_*.ZIP";
                var fileItems = await _ftpClient.GetFileItemsAsync(remotePath, pattern, _processLoopTaskCancellationToken);
                if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) return;

                // Orders by the value ExtractVersionNumber returns rather than by name text, so
                // the first item is the highest version.
                var fileItemsSorted = fileItems?.OrderByDescending(x => ExtractVersionNumber(x.Name)).ToArray();
                // Covers both a null listing, via the ?. above, and an empty one.
                if (fileItemsSorted.IsNullOrEmpty())
                {
                    _internalLogger.Info($"[ReadEntryList] no file entry_list in {remotePath}");
                    return;
                }

                var entryListFile = fileItemsSorted?.FirstOrDefault(x => x.Name.StartsWith("ENTRY_LIST_V_", true, CultureInfo.InvariantCulture));
                if (entryListFile == null)
                {
                    _internalLogger.Warn($"[ReadEntryList] no file entry_list in {remotePath}");
                }
                else
                {
                    string filePath = Path.Combine(localFolder, entryListFile.Name);
                    // A version already present locally is skipped, so only a new file name
                    // triggers a download.
                    if (!File.Exists(filePath))
                    {
                        // repère le fichier précédent et le supprime après
                        string previousFile = null;
                        // The previous file is found before the download; searching afterwards
                        // could pick the file just downloaded.
                        var previousFilePaths = Directory.GetFiles(localFolder);
                        previousFile = previousFilePaths?.FirstOrDefault(x => Path.GetFileName(x).StartsWith("ENTRY_LIST_V_", true, CultureInfo.InvariantCulture));

                        _internalLogger.Info($"[ReadEntryList] Downloading {entryListFile.Name}");
                        var downloadedFile = Path.Combine(conf.LocalReadFilesDirectory, entryListFile.Name);
                        var downloadRes = await _ftpClient.DownloadFileAsync(downloadedFile, entryListFile.FullName, _processLoopTaskCancellationToken);
                        if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) return;

                        if (downloadRes.IsFailure)
                        {
                            _internalLogger.Warn($"[ReadEntryList] download error : {downloadRes.ErrorMsg}");
                            return;
                        }
                        var receiveDt = DateTime.UtcNow;
                        LogMessage(receiveDt, "ENTRY_LIST_V_", downloadedFile);

                        // An empty unzip result ends the pass without queueing anything. The
                        // downloaded file stays, so the File.Exists check skips this version on
                        // later passes.
                        string unzippedFile = UnzipFile(localFolder, downloadedFile);
                        if (string.IsNullOrEmpty(unzippedFile))
                        {
                            return;
                        }

                        // get file content
                        XmlDocument xml = new XmlDocument();
                        // Invalid XML makes Load throw; the outer catch logs it and nothing is
                        // queued.
                        xml.Load(unzippedFile);
                        string content = xml.OuterXml;

                        if (!string.IsNullOrEmpty(content))
                        {
                            // The old file is deleted only after the new content has loaded, so a
                            // failed download, unzip or parse keeps the previous version on disk.
                            if (previousFile != null)
                            {
                                try
                                {
                                    File.Delete(previousFile);
                                }
                                catch (Exception) { }
                            }

                            // queue en message to treat - passage par la queue afin de sérialiser l'accès au restant du traitement
                            _receivedMsgQueue.Enqueue((receiveDt, "ENTRY_LIST_V_", content, ExtractVersionNumber(entryListFile.Name)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn($"[ReadTeamInfoFtpFiles : entry_list] error : {ex.Message}");
            }
        }

        /// <summary>
        /// Works like ReadEntryList on the FullVersion subfolder. The listing is not filtered by
        /// pattern; it uses the base class's regex, keeps the highest-versioned EVENT_LIST_TOTAL_V_
        /// file and stores the download in a local FullVersion subfolder.
        /// </summary>
        private async Task ReadFullVersion(string localFolder)
        {
            try
            {
                var conf = Config as SwissTimingConfig;
                string remotePath = string.Empty;
                if (!string.IsNullOrWhiteSpace(conf.FtpFolderPath))
                {
                    remotePath = conf.FtpFolderPath;
                }
                remotePath += "/FullVersion/";

                var fileItems = await _ftpClient.GetFileItemsAsync(remotePath, null, _processLoopTaskCancellationToken);
                if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) return;

                var eventFileItemsSorted = fileItems?.Where(x => _regExFullversionFiles.IsMatch(x.Name)).OrderByDescending(x => ExtractVersionNumber(x.Name)).ToArray();

                var eventFile = eventFileItemsSorted?.FirstOrDefault(x => x.Name.StartsWith("EVENT_LIST_TOTAL_V_", true, CultureInfo.InvariantCulture));
                if (eventFile == null)
                {
                    _internalLogger.Info($"[ReadFullVersion] no file in {remotePath}");
                    return;
                }

                // Created on demand because Connect only prepares the root local folder.
                var localFolderFullVersion = Path.Combine(localFolder, "FullVersion");
                if (!Directory.Exists(localFolderFullVersion))
                {
                    Directory.CreateDirectory(localFolderFullVersion);
                }

                string filePath = Path.Combine(localFolderFullVersion, eventFile.Name);
                if (!File.Exists(filePath))
                {
                    // repère le fichier précédent et le supprime après
                    string previousFile = null;
                    var previousFilePaths = Directory.GetFiles(localFolderFullVersion);
                    previousFile = previousFilePaths?.FirstOrDefault(x => Path.GetFileName(x).StartsWith("EVENT_LIST_TOTAL_V_", true, CultureInfo.InvariantCulture));

                    _internalLogger.Info($"[ReadFullVersion] Downloading {eventFile.Name}");
                    var downloadedFile = Path.Combine(localFolderFullVersion, eventFile.Name);
                    var downloadRes = await _ftpClient.DownloadFileAsync(downloadedFile, eventFile.FullName, _processLoopTaskCancellationToken);
                    if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) return;

                    if (downloadRes.IsFailure)
                    {
                        _internalLogger.Warn($"[ReadFullVersion] download error : {downloadRes.ErrorMsg}");
                        return;
                    }
                    var receiveDt = DateTime.UtcNow;
                    LogMessage(receiveDt, "FullVersion", downloadedFile);

                    // The zip sits in the FullVersion subfolder, but it is unzipped into the root
                    // local folder.
                    string unzippedFile = UnzipFile(localFolder, downloadedFile);
                    if (string.IsNullOrEmpty(unzippedFile))
                    {
                        return;
                    }

                    // get file content
                    XmlDocument xml = new XmlDocument();
                    xml.Load(unzippedFile);
                    string content = xml.OuterXml;

                    if (!string.IsNullOrEmpty(content))
                    {
                        if (previousFile != null)
                        {
                            try
                            {
                                File.Delete(previousFile);
                            }
                            catch (Exception) { }
                        }

                        // queue en message to treat - passage par la queue afin de sérialiser l'accès au restant du traitement
                        _receivedMsgQueue.Enqueue((receiveDt, "FullVersion", content, ExtractVersionNumber(eventFile.Name)));
                    }
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn($"[ReadFullVersion] error : {ex.Message}");
            }
        }

        /// <summary>
        /// Unlike the other two readers, this fetches every matching change file whose version is
        /// above _lastChangesFileNumberRead, oldest first. It queues each one as a "Changes"
        /// message so the timer handles them in version order.
        /// </summary>
        private async Task ReadChanges(string localFolder)
        {
            try
            {
                var conf = Config as SwissTimingConfig;

                string remotePath = string.Empty;
                if (!string.IsNullOrWhiteSpace(conf.FtpFolderPath))
                {
                    remotePath = conf.FtpFolderPath;
                }
                remotePath += "/Changes/";

                var fileItems = await _ftpClient.GetFileItemsAsync(remotePath, null, _processLoopTaskCancellationToken);
                if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) return;

                var eventFileItemsSorted = fileItems?.Where(x => _regExChangesFiles.IsMatch(x.Name))?.ToArray();
                // Keeps only files above the threshold with the EVENT_LIST_UPDATE_V_ prefix,
                // ignoring case. For example, with a threshold of 5 and files whose extracted
                // versions are 4, 6 and 7, versions 6 and then 7 are fetched.
                eventFileItemsSorted = eventFileItemsSorted
                    ?.Where(x => ExtractVersionNumber(x.Name) > _lastChangesFileNumberRead && x.Name.StartsWith("EVENT_LIST_UPDATE_V_", true, CultureInfo.InvariantCulture))
                    .ToArray();
                // Null only when the listing itself was null; an empty result goes on and the loop
                // below does nothing.
                if (eventFileItemsSorted == null)
                {
                    _internalLogger.Info($"[ReadChanges] no files in {remotePath}");
                    return;
                }

                var localChanges = Path.Combine(localFolder, "Changes");
                if (!Directory.Exists(localChanges))
                {
                    Directory.CreateDirectory(localChanges);
                }

                // download files
                foreach (var eventFile in eventFileItemsSorted.OrderBy(x => ExtractVersionNumber(x.Name)))
                {
                    // An exception for one file is logged and the loop moves to the next file. A
                    // failed download or empty unzip instead returns from the whole method, so
                    // later files wait for the next pass.
                    try
                    {
                        if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) return;

                        var downloadedFile = Path.Combine(localChanges, eventFile.Name);
                        // Already-downloaded change files are skipped, so a file is queued once
                        // even if the threshold has not moved past it yet.
                        if (!File.Exists(downloadedFile))
                        {
                            // repère le fichier précédent et le supprime après
                            string previousFile = null;
                            // Found before the download so the new file is not picked as the one
                            // to delete; each newly queued change removes one older local change
                            // file.
                            var previousFilePaths = Directory.GetFiles(localChanges);
                            previousFile = previousFilePaths?.FirstOrDefault(x => Path.GetFileName(x).StartsWith("EVENT_LIST_UPDATE_V_", true, CultureInfo.InvariantCulture));

                            _internalLogger.Info($"[ReadChanges] Downloading {eventFile.Name}");
                            var downloadRes = await _ftpClient.DownloadFileAsync(downloadedFile, eventFile.FullName, _processLoopTaskCancellationToken);
                            if (_ftpClient == null || _processLoopTaskCancellationToken.IsCancellationRequested) return;

                            if (downloadRes.IsFailure)
                            {
                                _internalLogger.Warn($"[ReadChanges] download error : {downloadRes.ErrorMsg}");
                                return;
                            }
                            var receiveDt = DateTime.UtcNow;
                            LogMessage(receiveDt, "Changes", downloadedFile);

                            string unzippedFile = UnzipFile(localFolder, downloadedFile);
                            if (string.IsNullOrEmpty(unzippedFile))
                            {
                                return;
                            }

                            // get file content
                            XmlDocument xml = new XmlDocument();
                            xml.Load(unzippedFile);
                            string content = xml.OuterXml;

                            if (!string.IsNullOrEmpty(content))
                            {
                                if (previousFile != null)
                                {
                                    try
                                    {
                                        File.Delete(previousFile);
                                    }
                                    catch (Exception) { }
                                }

                                // queue en message to treat - passage par la queue afin de sérialiser l'accès au restant du traitement
                                _receivedMsgQueue.Enqueue((receiveDt, "Changes", content, ExtractVersionNumber(eventFile.Name)));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _internalLogger.Warn($"[ReadChanges] error with file {eventFile?.Name ?? "empty"}: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn($"[ReadChanges] error : {ex.Message}");
            }
        }

        #endregion
   
        /// <summary>
        /// Closes only the current client's stream and logs a failure; the client is not disposed
        /// or set to null, so ProcessLoop ends through its token, not through the null check.
        /// </summary>
        private void DisconnectStream()
        { 
            if (_ftpClient != null)
            {
                var res = _ftpClient.DisconnectStream();
                if (res.IsFailure)
                {
                    _internalLogger.Error(res.ErrorMsg);
                }
            }
        }
    }
}
