/*
 * Records network media streams through one stream manager per stream ID, reports their state to
 * connected clients, and analyses audio streams for speech. StartServer builds the managers from
 * record storage, starts a web host and arms a one-shot timer; Start, Stop and StopAll then drive
 * the managers kept in _currentStreams under CurrentStreamsSyncLock. Manager events queue stream
 * IDs and trigger ProcessStream, which runs ProcessSequences on the thread pool to write record
 * and file rows, detect sound spans and pass them to CreateTextMessages and CreateTextMessage for
 * speech-to-text. Each timer tick runs RefreshStatus, which drains the sequence and status queues
 * and broadcasts messages to all clients. WaitProcessThread and EndProcessThread cap how many
 * analysis workers run at once.
 */
using Atom;
using Atom.Core;
using Atom.LibRecord;
using Atom.LibRecord.Logger;
using Atom.LibRecord.Models.Options;
using Atom.LibRecord.Models.Persistence;
using Atom.LibRecord.Models.Results;
using Atom.LibRecord.RecordReader;
using Atom.LibRecord.Storage;
using Atom.LibRecord.Time;
using Atom.LibRecord.Utils;
using Atom.Media;
using Atom.Mvp;
using Atom.Mvp.WebApi;
using Atom.Network.Rpc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.CamBox;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LogLevelMs = Microsoft.Extensions.Logging.LogLevel;
using EventIdMs = Microsoft.Extensions.Logging.EventId;
using System.Threading;

namespace LorroRix.ModelMetier.Service
{
    public class ServiceVideoStream : Service<LorroRixModel>, IServiceVideoStream, IStreamLogReceiver
    {
        /// <summary>
        /// Sub folder of the local application data folder under which InitRecordPath builds the
        /// default Record folder.
        /// </summary>
        public const string MediaPath = @"Media\";
        /// <summary>
        /// Base of the playlist URLs built in GetRecordSequenceUrl; its port is the same one
        /// StartWebHost opens.
        /// </summary>
        public const string DefBaseUrl = @"http://localhost:7303/";
        /// <summary>
        /// Path relative to the application folder, used both to launch the recorder processes and
        /// to decide which vlc processes KillVlc may end.
        /// </summary>
        public const string VlcPath = @"libvlc\win-x64\vlc.exe";
        /// <summary>
        /// Given to RecordOptions and to the HLS playlist generator, so the written files and the
        /// playlist agree on the maximum segment length.
        /// </summary>
        private const long MaxFileDuration = 15; // in seconds
        /// <summary>
        /// Streams carrying this tag are treated as audio-detection streams: their files are
        /// analysed, they count against the audio licence limit in Start, and their last sequence
        /// is broadcast when they stop.
        /// </summary>
        private const string TagAnalyseAudiodetection = "Analyse:AudioDetection";
        /// <summary>
        /// Passed to AudioHelper.GetAudioLevel and GetAudioLevelEdges as the level frequency;
        /// CreateTextMessage also reuses it as the number of attempts to delete its temporary clip.
        /// </summary>
        private const int AudioAnalysisFreq = 10;
        /// <summary>
        /// Upper bound on the clip sent to speech-to-text; a longer span is cut to its first
        /// minute.
        /// </summary>
        private static readonly TimeSpan MaxAudioLength = TimeSpan.FromMinutes(1);

        #region Private fields

        /// <summary>
        /// Static, so every instance shares one record root; each stream's files live in a sub
        /// folder named after the stream ID.
        /// </summary>
        private static string _recordPath;
        private readonly IDbManager _db;

        /// <summary>
        /// Static lock guarding _currentStreams, _forceAnalysisSequences and _lastRunningStates.
        /// </summary>
        private static readonly object CurrentStreamsSyncLock = new object();
        /// <summary>
        /// Item1 is the stream's manager and Item2 the file names handled in the last analysis
        /// pass; ProcessSequences replaces the tuple, and the next pass compares its file list
        /// against Item2 to find new files.
        /// </summary>
        private readonly Dictionary<Guid, Tuple<StreamManager, List<string>>> _currentStreams = new Dictionary<Guid, Tuple<StreamManager, List<string>>>();

        private bool _disposed = false;
        private RecordOptions _recordOptions;
        private SystemTimeProvider _timeProvider;
        private IRecordStoreFactory _recordStoreFactory;
        /// <summary>
        /// Guards _processThreadCount and _waitingThreadCount, which GetServiceInfo also reads to
        /// compute progress.
        /// </summary>
        private static readonly object ProcessThreadCountSyncLock = new object();
        private WebApiHost _webHost;

        private bool _isServerStarted = false;
        private Timer _timerStatus;
        /// <summary>
        /// Event ID for which _cars was loaded; UpdateRecordInfo reloads the car list only when the
        /// configured current event changes.
        /// </summary>
        private long _currentEventId = 0;
        /// <summary>
        /// Session last seen by GetStatusInfos; when the configured session differs, the analysis
        /// totals are recomputed for the new one.
        /// </summary>
        private long _currentSessionId = 0;
        private List<Car> _cars;
        /// <summary>
        /// Workers holding an analysis slot, and workers polling for one; GetServiceInfo derives
        /// the progress percentage from the two.
        /// </summary>
        private int _processThreadCount = 0;
        private int _waitingThreadCount = 0;
        private VideoStreamServiceInfo _serviceInfo;
        /// <summary>
        /// Filled by LoadAllEventsStreams from every event; it stays null until the first Start
        /// call, so GetVideoStream returns null and ProcessSequences skips analysis before then.
        /// </summary>
        private List<VideoStream> _allStreams;
        private static readonly object ProcessingIdsSyncLock = new object();
        /// <summary>
        /// Stream IDs with a ProcessSequences run in flight; the check and the add happen under one
        /// lock, so a stream is analysed by at most one worker at a time.
        /// </summary>
        private readonly List<Guid> _processingIds = new List<Guid>();
        private int _maxThreads;
        /// <summary>
        /// Sequences waiting to be broadcast; RefreshStatus empties this queue and the next one on
        /// each tick.
        /// </summary>
        private readonly ConcurrentQueue<VideoStreamSequence> _sequenceQueue = new ConcurrentQueue<VideoStreamSequence>();
        /// <summary>
        /// Stream IDs whose status changed; the same ID may be queued many times and is collected
        /// once when drained.
        /// </summary>
        private readonly ConcurrentQueue<Guid> _streamStatusQueue = new ConcurrentQueue<Guid>();
        private static readonly object StreamLogsSyncLock = new object();
        /// <summary>
        /// Per-stream log lines buffered by Log until RefreshStatus appends them to the database
        /// log of the stream's current record.
        /// </summary>
        private readonly Dictionary<Guid, List<string>> _streamLogs = new Dictionary<Guid, List<string>>();
        private static readonly object _audioAnalysisSyncLock = new();
        /// <summary>
        /// Per stream: the last analysis step, the cumulative detected seconds and the cumulative
        /// transcribed seconds, all kept by SetAudioAnalysisStatus.
        /// </summary>
        private readonly Dictionary<Guid, (AudioAnalysisStatus analysisStatus, double detectedSeconds, double transcribedSeconds)> _audioAnalysisInfos = new();
        /// <summary>
        /// Sequence IDs whose analysis must be redone even for files seen before;
        /// StartAudioStreamAnalysis adds them and ProcessSequences removes them once processed,
        /// both under CurrentStreamsSyncLock.
        /// </summary>
        private List<Guid> _forceAnalysisSequences = new List<Guid>();

        /// <summary>
        /// Sequences with a CreateTextMessages scan in progress, so the same sequence isn't scanned
        /// twice at once.
        /// </summary>
        private readonly List<Guid> _audioAnalysisSequenceIds = new List<Guid>();
        /// <summary>
        /// (sequence, span start) pairs being transcribed, so the same span isn't sent to
        /// speech-to-text twice at the same time.
        /// </summary>
        private readonly List<(Guid sequenceId, DateTime start)> _audioAnalysisTextMessages = new();
        /// <summary>
        /// Running state seen by the previous ProcessStream call for each stream, used to spot the
        /// switch from running to stopped.
        /// </summary>
        private readonly Dictionary<Guid, bool> _lastRunningStates = new Dictionary<Guid, bool>();
        
        #endregion

        public ServiceVideoStream(IDbManager db)
        {
            _db = db;
            // Initial concurrency limit; ProcessStream reloads it from configuration before each
            // analysis run, so a changed setting applies without a restart.
            _maxThreads = Mdl.SrvConfig.Config.AnalysisThreads;
        }

        #region IServiceVideoStream implementation

        public bool IsServerStarted => _isServerStarted;

        /// <summary>
        /// The started flag turns true only after the web host starts; the licence check, any
        /// exception or a failed host leaves it false, and most public methods then return early.
        /// </summary>
        public async void StartServer()
        {
            _isServerStarted = false;

            // License permission
            if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.VideoStreaming))
                return;

            try
            {
                // RecordingTimeout is configured in seconds and converted to milliseconds, so 30
                // becomes 30000; RefreshStatus reapplies the conversion on each tick.
                _recordOptions = new RecordOptions()
                {
                    MaxFileDuration = MaxFileDuration,
                    RecordingTimeout = Mdl.SrvConfig.Config.RecordingTimeout * 1000,
                };
                _timeProvider = new SystemTimeProvider();

                // Sets the record root and the storage factory that LoadStreams reads from, so it
                // must run first.
                InitRecordPath();

                // Ends recorder processes left over from an earlier run before the managers are
                // rebuilt.
                KillVlc();

                // load all streams from storage
                await LoadStreams();

                // start web host
                if (StartWebHost())
                {
                    // One-shot timer: the first tick comes after 10 s, and RefreshStatus
                    // reschedules itself in its finally block, so ticks don't overlap.
                    _timerStatus = new Timer((state) =>
                    {
                        RefreshStatus();
                    }, null, 10000, Timeout.Infinite);
                    _isServerStarted = true;
                }

                // Sent even when the web host failed, so clients learn that the service is
                // unavailable.
                SendStatusToAllClient();
            }
            catch (Exception ex)
            {
                Logger.Warn("StartServer err : " + ExceptionTools.GetAllExceptionMessages(ex));
            }
        }

        /// <summary>
        /// StopAll runs first because it returns at once when _isServerStarted is false, and the
        /// flag is cleared only inside the task below.
        /// </summary>
        public void StopServer()
        {
            try
            {
                StopAll(null, out _);
            }
            catch (Exception ex)
            {
                Logger.Warn("StopServer err : " + ExceptionTools.GetAllExceptionMessages(ex));
            }
            
            if (_isServerStarted)
            {
                // Teardown runs on a worker so the caller isn't blocked while the web host stops
                // and the managers are disposed.
                Task.Run(() =>
                {
                    try
                    {
                        // A foreground thread keeps the process alive until it ends, so the
                        // teardown can complete while the application shuts down.
                        System.Threading.Thread.CurrentThread.IsBackground = false;
                        _isServerStarted = false;

                        _webHost.Stop();
                        _webHost = null;

                        // Disposes every manager and empties the map; a later StartServer rebuilds
                        // them through LoadStreams.
                        lock (CurrentStreamsSyncLock)
                        {
                            foreach (KeyValuePair<Guid, Tuple<StreamManager, List<string>>> kvp in _currentStreams)
                                kvp.Value.Item1.Dispose();
                            _currentStreams.Clear();
                        }

                        KillVlc();
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn("StopServer err : " + ExceptionTools.GetAllExceptionMessages(ex));
                    }
                });
            }
        }

        /// <summary>
        /// Checks the licence limits for the whole batch before starting anything and returns false
        /// with a message if they are exceeded. Otherwise it starts or updates each stream and
        /// returns true, even when some were already recording, in which case err holds a message.
        /// </summary>
        public bool Start(IEnumerable<VideoStream> videoStreams, out string err)
        {
            err = null;
            if (!_isServerStarted || videoStreams == null)
                return false;

            try
            {
                // Licence limits on simultaneous audio and video recordings; both at zero means no
                // recording at all.
                var audioAvailable = LicenseInformation.Instance.LimitAudioRecord;
                var videoAvailable = LicenseInformation.Instance.LimitVideoRecord;

                if (audioAvailable == 0 && videoAvailable == 0)
                {
                    // No license
                    err = "Your license doesn't allow recording, please upgrade your license.";
                    return false;
                }

                // Refreshes _allStreams so GetVideoStream can resolve names and car numbers for
                // the streams about to start.
                LoadAllEventsStreams();

                // Check if we exceed the allowed number of recordings
                int currentAudioRecordings;
                int currentVideoRecordings;

                // Running managers are split by their tags: tagged ones count as audio and
                // untagged ones as video.
                lock (CurrentStreamsSyncLock)
                {
                    currentAudioRecordings = _currentStreams.Count
                        (x => x.Value.Item1.IsRunning && !x.Value.Item1.Stream.Tags.IsNullOrEmpty());
                    currentVideoRecordings = _currentStreams.Count
                        (x => x.Value.Item1.IsRunning && x.Value.Item1.Stream.Tags.IsNullOrEmpty());
                }
                
                var streams = videoStreams.ToList();
                // Each requested stream that isn't running is added to the counter for its
                // StreamType. Example: audio limit 2, one audio stream running, and two idle audio
                // streams requested gives 3, which exceeds 2 and rejects the whole batch.
                foreach (var vs in streams)
                {
                    var streamManager = GetStreamManager(vs, out err);
                    if (streamManager != null && streamManager.IsRunning)
                        // nothing to do
                        continue;

                    if (vs.StreamType == MediaStreamType.Audio)
                        currentAudioRecordings++;
                    else
                        currentVideoRecordings++;
                }

                // Both messages can build up in err; because err starts as null, the first +=
                // yields just the message.
                if (currentAudioRecordings > audioAvailable)
                {
                    err += "You exceed the maximum audio stream you can record. Upgrade your license if you need more.";
                }
                if (currentVideoRecordings > videoAvailable)
                {
                    err += "You exceed the maximum video stream you can record. Upgrade your license if you need more.";
                }
                
                if (!err.IsNullOrEmpty())
                {
                    // not enough license, return false
                    return false;
                }

                foreach (var vs in streams)
                {
                    var streamUrl = vs.VideoStreamUri;
                    // URLs containing this text are resolved through VideoTools.GetYoutubeUri
                    // first, so the comparison and the stored entity use the resolved URL.
                    if (streamUrl.ToLowerInvariant().Contains("youtu"))
                    {
                        streamUrl = VideoTools.GetYoutubeUri(streamUrl);

                    }
                    var sm = GetStreamManager(vs.VideoStreamId);
                    // A known stream needs an update when its resolved URL differs, or when it is
                    // an audio stream whose manager lacks the analysis tag.
                    var differentUrl = sm != null && (streamUrl != sm.Stream.StreamUrl || 
                        (vs.StreamType == MediaStreamType.Audio && !sm.Stream.Tags.Contains(TagAnalyseAudiodetection)));
                    if (sm != null && 
                        (sm.IsRunning || sm.IsStarting) && !differentUrl)
                    {
                        err = "The media stream is already recording.";
                        continue;
                    }

                    // An existing manager gets the new settings and is restarted only when idle; a
                    // running one keeps running with the updated entity.
                    if (differentUrl)
                    {
                        sm.Stream.StreamUrl = streamUrl;
                        if (vs.StreamType == MediaStreamType.Audio && !sm.Stream.Tags.Contains(TagAnalyseAudiodetection))
                            sm.Stream.Tags.Add(TagAnalyseAudiodetection);
                        sm.UpdateAsync(sm.Stream);
                        if (!sm.IsRunning && !sm.IsStarting)
                            sm.StartAsync();
                    }
                    else
                    {
                        if (sm == null)
                        {
                            // Creation blocks on the async initialisation while the lock is held;
                            // if the ID was added in the meantime, Dictionary.Add throws and the
                            // catch below turns that into an error result.
                            lock (CurrentStreamsSyncLock)
                            {
                                sm = AddNewStreamManagerAsync(vs).Result;
                                _currentStreams.Add(vs.VideoStreamId, new Tuple<StreamManager, List<string>>(sm, new List<string>()));
                            }
                        }

                        sm.StartAsync();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                err = "Start error " + ExceptionTools.GetAllExceptionMessages(ex);
                Logger.Error(err);
                return false;
            }
        }

        /// <summary>
        /// Stops each listed running manager and returns true unless an exception occurs. err keeps
        /// the message for the last stream that was missing or already stopped.
        /// </summary>
        public bool Stop(IEnumerable<VideoStream> videoStreams, out string err)
        {
            err = null;
            if (!_isServerStarted || videoStreams == null)
                return false;

            try
            {
                var streams = videoStreams.ToList();
                foreach (var vs in streams)
                {
                    var sm = GetStreamManager(vs, out err);

                    if (sm == null)
                        err = "The media stream doesn't exist.";
                    else if (!sm.IsRunning)
                        err = "The media stream recording is already stopped.";
                    else
                        sm.StopAsync();
                }

                return true;
            }
            catch (Exception ex)
            {
                err = "Stop error : " + ExceptionTools.GetAllExceptionMessages(ex);
                Logger.Error(err);
                return false;
            }
        }

        public bool StopAll(IEnumerable<VideoStream> exceptStreams, out string err)
        {
            err = null;
            if (!_isServerStarted)
                return false;

            try
            {
                // Managers whose IDs appear in exceptStreams keep running; a null list stops them
                // all.
                lock(CurrentStreamsSyncLock)
                {
                    List<VideoStream> exceptList = exceptStreams?.ToList();
                    foreach (var kvp in _currentStreams)
                    {
                        if (exceptList != null && exceptList.Exists(x => x.VideoStreamId == kvp.Key))
                            continue;

                        kvp.Value.Item1.StopAsync();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                err = "StopAll error : " + ExceptionTools.GetAllExceptionMessages(ex);
                Logger.Error(err);
                return false;
            }
        }

        /// <summary>
        /// Folds the per-stream statuses: any stream that is Recording, Starting, Retrying or Error
        /// makes the result Recording at once; otherwise any Stopped gives Stopped; null or empty
        /// input gives Error. Example: Stopped, Stopped, Retrying returns Recording at the third
        /// ID.
        /// </summary>
        public VideoStreamStatus GetGlobalStatus(IEnumerable<Guid> streamIds, out string err)
        {
            err = null;
            if (!streamIds.IsNullOrEmpty())
            {
                bool idle = false;
                foreach (var id in streamIds.ToList())
                {
                    StreamManager sm = GetStreamManager(id);
                    var status = GetStreamStatus(sm);
                    if (   status == VideoStreamStatus.Recording 
                        || status == VideoStreamStatus.Starting
                        || status == VideoStreamStatus.Error
                        || status == VideoStreamStatus.Retrying)
                        return VideoStreamStatus.Recording;

                    if (status == VideoStreamStatus.Stopped)
                        idle = true;
                }
                if (idle)
                    return VideoStreamStatus.Stopped;
            }
            return VideoStreamStatus.Error;
        }

        public VideoStreamServiceInfo GetServiceInfo(out string err)
        {
            err = null;
            try
            {
                return GetServiceInfo();
            }
            catch (Exception ex)
            {
                err = "GetServiceInfo error : " + ExceptionTools.GetAllExceptionMessages(ex);
                Logger.Error(err);
                return null;
            }
        }

        /// <summary>
        /// Only sequences that already have a database record row are returned, because the
        /// record's database ID is needed to load their audio files.
        /// </summary>
        public List<VideoStreamSequence> GetSequences(IEnumerable<VideoStream> videoStreams, out string err)
        {
            err = null;
            if (!_isServerStarted || videoStreams == null)
                return null;

            try
            {
                var list = new List<VideoStreamSequence>();

                var streams = videoStreams.ToList();
                foreach (var vs in streams)
                {
                    var sm = GetStreamManager(vs.VideoStreamId);

                    if (sm != null)
                    {
                        SequenceResult[] recordSequences = sm.GetRecordSequences();
                        if (!recordSequences.IsNullOrEmpty())
                        {
                            foreach (var item in recordSequences)
                            {
                                var info = _db.MediaRepo.GetMediaRecordInfo(vs.VideoStreamId, item.Id);
                                if (info != null)
                                {
                                    var seq = GetNewVideoStreamSequence(vs, item, info.Id, out var _);
                                    list.Add(seq);
                                }
                            }
                        }
                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                err = "GetSequences error : " + ExceptionTools.GetAllExceptionMessages(ex);
                Logger.Error(err);
                return null;
            }
        }

        /// <summary>
        /// Forces a new analysis: it marks the sequences, deletes their file analyses and text
        /// messages, tells clients which messages were removed, then runs ProcessStream for each
        /// affected audio-detection stream.
        /// </summary>
        public void StartAudioStreamAnalysis(IEnumerable<VideoStreamSequence> sequences, out string err)
        {
            err = null;
            if (!_isServerStarted || sequences == null)
                return;

            try
            {
                var seq = sequences.ToList();
                lock (CurrentStreamsSyncLock)
                {
                    // The marks must be in place before ProcessStream runs, because ProcessStream
                    // takes a copy of this list to pick forced sequences.
                    _forceAnalysisSequences.AddRange(seq.Select(x => x.SequenceId));
                }

                // remove data in db
                var ids = new List<long>();
                foreach (var s in seq)
                {
                    var info = _db.MediaRepo.GetMediaRecordInfo(s.VideoStreamId, s.SequenceId);
                    if (info != null)
                    {
                        _db.MediaRepo.DeleteAllMediaRecordFileByRecord(info.Id);
                        // Message IDs are read before the delete so clients can be told which
                        // messages to remove.
                        var mm = _db.TextMessageRepo.GetAllTextMessageByRecord(info.Id);
                        _db.TextMessageRepo.DeleteAllTextMessageByRecord(info.Id);
                        if (!mm.IsNullOrEmpty())
                            ids.AddRange(mm.Select(x => x.Id));
                    }
                }

                if (!ids.IsNullOrEmpty())
                {
                    // send the message delete to all clients
                    var msg = new WcfMsgDeleteTextMessages(null)
                    {
                        Result = new WcfMsgDeleteTextMessages.Results(ids.ToArray(), Guid.Empty, null)
                    };
                    Mdl.GrpcServer.SendToAllClient(msg);
                }

                List <StreamManager> list;
                lock (CurrentStreamsSyncLock)
                {
                    // Only managers tagged for audio detection and owning one of the given
                    // sequences are reprocessed.
                    list = _currentStreams.Values
                        .Where(x => x.Item1.Stream.Tags.Contains(TagAnalyseAudiodetection) && seq.Any(y => y.VideoStreamId == x.Item1.Stream.Id))
                        .Select(x => x.Item1).ToList();
                }

                foreach (var item in list)
                {
                    ProcessStream(item);
                }
            }
            catch (Exception ex)
            {
                err = "StartAudioStreamAnalysis error : " + ExceptionTools.GetAllExceptionMessages(ex);
                Logger.Error(err);
            }
        }

        /// <summary>
        /// Returns null on success or when the server isn't started, and the error text otherwise.
        /// Reloads the record path and rebuilds every manager, disposing the existing ones.
        /// </summary>
        public async Task<string> RestartServer()
        {
            if (!_isServerStarted)
                return null;

            try
            {
                InitRecordPath();

                // restart: load all streams from storage
                await LoadStreams();

                return null;
            }
            catch(Exception ex)
            {
                var err = "RestartServer error : " + ExceptionTools.GetAllExceptionMessages(ex);
                Logger.Error(err);
                return err;
            }
        }

        public async Task<string> GetPlayList(Guid streamId, Guid sequenceId)
        {
            try
            {
                var record = GetStreamManager(streamId);
                if (record == null)
                    return null;

                // Null bounds slice the whole sequence; the slice is disposed once the playlist
                // text is built, and file names are written unchanged.
                using var slice = await record.SliceRecordSequenceAsync(sequenceId, null, null);
                return HlsFileGenerator.GenerateM3U8Content(slice, MaxFileDuration, (string fileName) => fileName);
            }
            catch (Exception ex)
            {
                Log(streamId, nameof(GetPlayList), LogLevelMs.Error, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
                return null;
            }
        }

        /// <summary>
        /// Returns the path of a file in the stream's folder, or null when the resolved full path
        /// lands outside that folder; for example "..\other\0001.ts" resolves to a sibling folder
        /// and yields null.
        /// </summary>
        public string GetFilePath(Guid streamId, Guid sequenceId, string fileName)
        {
            var filePath = Path.Combine(_recordPath, streamId.ToString(), fileName);
            var streamFolder = Path.GetFullPath(Path.Combine(_recordPath, streamId.ToString()));
            var fullPath = Path.GetFullPath(filePath);
            // The separator is appended so a sibling folder whose name merely starts with the same
            // stream ID text fails the prefix test.
            if (!fullPath.StartsWith(streamFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                return null;

            return filePath;
        }

        /// <summary>
        /// Builds one status row per requested ID from session-wide database rows and in-memory
        /// analysis figures, then re-arms the timer so the next refresh comes sooner.
        /// </summary>
        public IEnumerable<VideoStreamStatusInfo> GetStatusInfos(IEnumerable<Guid> streamIds, out string err)
        {
            err = null;
            if (!_isServerStarted || streamIds.IsNullOrEmpty())
                return null;
            try
            {
                var list = new List<VideoStreamStatusInfo>();
                // A session change makes the cached totals stale, so they are recomputed before
                // the rows are built.
                if (_currentSessionId != Mdl.SrvConfig.Config.CurrentSessionId)
                {
                    _currentSessionId = Mdl.SrvConfig.Config.CurrentSessionId;
                    LoadAudioAnalysisStatus();
                }

                var allRecords = _currentSessionId > 0 ? (_db.MediaRepo.GetAllMediaRecordInfosBySession(_currentSessionId)?.ToArray() ?? Array.Empty<MediaRecordInfo>()) : Array.Empty<MediaRecordInfo>();
                var allRecordLogs = _currentSessionId > 0 ? (_db.MediaRepo.GetAllMediaRecordLogsBySession(_currentSessionId)?.ToArray() ?? Array.Empty<MediaRecordLog>()) : Array.Empty<MediaRecordLog>();
                foreach (var streamId in streamIds.ToArray())
                {
                    var sm = GetStreamManager(streamId);
                    // All stored log text of this stream in the session, concatenated in the order
                    // the repository returns the rows.
                    var logsInfo = allRecordLogs.Where(x => x.StreamId == streamId).Aggregate(string.Empty, (current, mediaRecordLog) => current + mediaRecordLog.Logs);
                    (AudioAnalysisStatus analysisStatus, double detectedSeconds, double transcribedSeconds) analysisInfos;
                    // A pending analysis step is reported once: the copy keeps the step for this
                    // row, while the stored entry is reset to None and the stream is queued so
                    // clients refresh.
                    lock (_audioAnalysisSyncLock)
                    {
                        if (_audioAnalysisInfos.TryGetValue(streamId, out analysisInfos) 
                            && analysisInfos.analysisStatus != AudioAnalysisStatus.None)
                        {
                            var infos = analysisInfos;
                            infos.analysisStatus = AudioAnalysisStatus.None;
                            _audioAnalysisInfos[streamId] = infos;

                            _streamStatusQueue.Enqueue(streamId);
                        }
                    }

                    var recordedSequencesCount = allRecords.Count(x => x.StreamId == streamId);
                    // Asks this stream's manager for the file count of every session sequence ID
                    // and sums them; zero when the stream has no manager.
                    var nbFiles = sm != null ? allRecords.Sum(x => sm.GetSequenceFilesCount(x.SequenceId)) : 0;
                    // Seconds are rounded with Math.Round's default midpoint-to-even rule, so 12.5
                    // becomes 12 and 13.5 becomes 14.
                    var info = new VideoStreamStatusInfo
                    {
                        StreamId = streamId,
                        Status = GetStreamStatus(sm),
                        NbSequences = recordedSequencesCount,
                        NbFiles = nbFiles,
                        Logs = logsInfo,
                        AudioAnalysisStatus = analysisInfos.analysisStatus,
                        DetectedSeconds = (int)Math.Round(analysisInfos.detectedSeconds),
                        TranscribedSeconds = (int)Math.Round(analysisInfos.transcribedSeconds),
                    };
                    list.Add(info);
                }

                // retrigger server
                _timerStatus?.Change(2000, Timeout.Infinite);

                return list;
            }
            catch (Exception ex)
            {
                err = "GetStatusInfos error : " + ExceptionTools.GetAllExceptionMessages(ex);
                Logger.Error(err);
                return null;
            }
        }

        #endregion

        #region IStreamLogReceiver implementation

        /// <summary>
        /// Receives log entries from the per-stream logger providers and from this class itself.
        /// Warnings and above go to the main logger, prefixed with the stream name when a stream ID
        /// is given; every entry is also buffered for its stream as the level's initial, a tab, the
        /// local time, a tab and the message.
        /// </summary>
        public void Log<TState>(Guid streamId, string categoryName, LogLevelMs logLevel, EventIdMs eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Without a formatter the state's ToString is used, which is the case for every call
            // this class makes.
            var msg = formatter != null ? formatter(state, exception) : state.ToString();
            if (logLevel > LogLevelMs.Information)
            {
                var s = $"{categoryName}: {msg}";
                if (streamId != Guid.Empty)
                {
                    var name = GetVideoStream(streamId)?.VideoStreamName;
                    s = $"Stream {name}/{streamId}: " + s;
                }
                Logger.Log(ConvertLogLevel(logLevel), exception, s);
            }

            lock (StreamLogsSyncLock)
            {
                List<string> list;
                if (!_streamLogs.ContainsKey(streamId))
                {
                    list = new List<string>();
                    _streamLogs.Add(streamId, list);
                }
                else
                    list = _streamLogs[streamId];

                // First letter of the level name, so Warning gives 'W' and Critical gives 'C'.
                var c = logLevel.ToString()[0];
                list.Add($"{c}\t{DateTime.Now}\t{msg}");
            }
            // Queued so the next tick writes the buffer to the database and notifies clients.
            _streamStatusQueue.Enqueue(streamId);
        }

        #endregion

        #region IDispose implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the timer is released here; managers and the web host are handled by StopServer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _timerStatus?.Dispose();
                    _timerStatus = null;
                }
                _disposed = true;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A configured path wins; otherwise a Record folder under the Media folder of local app
        /// data is used. A failed folder creation is logged and the storage factory is still built
        /// on that path.
        /// </summary>
        private void InitRecordPath()
        {
            _recordPath = Mdl.SrvConfig.Config.RecordPath ??
                PathTools.ConcatPath(PathTools.GetApplicationLocalAppDataPath(MediaPath, false), "Record");

            if (!string.IsNullOrEmpty(_recordPath))
            {
                try
                {
                    if (!Directory.Exists(_recordPath))
                        Directory.CreateDirectory(_recordPath);
                }
                catch (Exception ex)
                {
                    Logger.Warn(GetType().Name + ".InitRecordPath error: " + ex.Message);
                }
            }

            _recordStoreFactory = new FileRecordStoreFactory(_recordPath);
        }

        private void KillVlc()
        {
            var vlcFullPath = Path.GetFullPath(PathTools.GetFullPathFromApplication(VlcPath));
            // Only processes whose main module path matches the bundled VLC are killed, so other
            // vlc installs keep running; errors reading a module or killing a process are
            // swallowed so one failure doesn't end the loop.
            foreach (var process in Process.GetProcessesByName("vlc"))
            {
                try
                {
                    if (string.Equals(process.MainModule?.FileName, vlcFullPath, StringComparison.OrdinalIgnoreCase))
                        process.Kill();
                }
                catch { }
            }
        }

        /// <summary>
        /// Rebuilds all managers from storage. Existing ones are unsubscribed before disposal so
        /// their events no longer reach this service; a stream that fails to convert or initialise
        /// is logged and skipped while the others still load.
        /// </summary>
        private async Task LoadStreams()
        {
            lock (CurrentStreamsSyncLock)
            {
                foreach (var kvp in _currentStreams)
                {
                    kvp.Value.Item1.NewRecordFileAvailable -= StreamManager_NewRecordFileAvailable;
                    kvp.Value.Item1.StatusChanged -= StreamManager_StatusChanged;
                    kvp.Value.Item1.Dispose();
                }
                _currentStreams.Clear();
            }

            // get all streams in storage
            foreach (var streamId in _recordStoreFactory.GetAllStreams())
            {
                try
                {
                    // The legacy metadata layout is converted before the manager reads its index
                    // file.
                    ConvertFromCamBox(streamId);

                    var manager = CreateStreamManager(streamId);
                    // Initialisation is awaited outside the lock; only the dictionary insert holds
                    // it.
                    await manager.InitFromFileAsync();
                    lock (CurrentStreamsSyncLock)
                    {
                        _currentStreams.Add(streamId, new Tuple<StreamManager, List<string>>(manager, new List<string>()));
                    }
                }
                catch(Exception ex)
                {
                    Log(streamId, nameof(LoadStreams), LogLevelMs.Error, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
                }
            }

            if (_db.MediaRepo != null)
                LoadAudioAnalysisStatus();
        }

        /// <summary>
        /// Recomputes per-stream detected and transcribed totals from the database for the current
        /// session, for audio-detection streams only; the clear happens even when there is no such
        /// stream.
        /// </summary>
        private void LoadAudioAnalysisStatus()
        {
            lock (_audioAnalysisSyncLock)
            {
                _audioAnalysisInfos.Clear();
            }

            IEnumerable<Guid> streamIds;
            lock (CurrentStreamsSyncLock)
            {
                streamIds = _currentStreams.Where(x => x.Value.Item1.Stream.Tags.Contains(TagAnalyseAudiodetection)).Select(x => x.Key);
            }
            if (streamIds.IsNullOrEmpty())
                return;

            var eventId = Mdl.SrvConfig.Config.CurrentSessionId;
            var allRecords = eventId > 0 ? (_db.MediaRepo.GetAllMediaRecordInfosBySession(eventId)?.ToArray() ?? Array.Empty<MediaRecordInfo>()) : Array.Empty<MediaRecordInfo>();
            var hasTranscribeLicence = LicenseInformation.Instance.GetPermission(LorroRixPermissions.AudioToTextRahmen);
            foreach (var streamId in streamIds)
            {
                try
                {
                    double detectedSeconds = 0;
                    double transcribedSeconds = 0;
                    foreach (var record in allRecords.Where(x => x.StreamId == streamId))
                    {
                        var files = _db.MediaRepo.GetAllMediaRecordFiles(record.Id)?.ToList();
                        if (!files.IsNullOrEmpty())
                        {
                            // Levels are rebuilt as on/off steps, and the record's detected
                            // seconds are measured from its start time over the summed duration of
                            // its files.
                            var audioLevels = GetAllAudioLevels(files, record.EndTime);
                            if (!audioLevels.IsNullOrEmpty())
                            {
                                var totalDuration = files.Sum(x => x.Duration);
                                detectedSeconds += GetDetectedSeconds(audioLevels, record.StartTime, totalDuration);
                            }

                            if (hasTranscribeLicence)
                            {
                                var messages = _db.TextMessageRepo.GetAllTextMessageByRecord(record.Id);
                                // Only messages with an end time count; two messages of 4 s and 6
                                // s add 10.
                                if (!messages.IsNullOrEmpty())
                                    transcribedSeconds += messages.Where(x => x.EndTime.HasValue).Sum(x => (x.EndTime.Value - x.StartTime).TotalSeconds);
                            }
                        }
                    }
                    // Streams with nothing found get no entry, and GetStatusInfos then reports
                    // default values for them.
                    if (detectedSeconds > 0 || transcribedSeconds > 0)
                        SetAudioAnalysisStatus(streamId, AudioAnalysisStatus.None, detectedSeconds, transcribedSeconds);
                }
                catch (Exception ex)
                {
                    Log(streamId, nameof(LoadAudioAnalysisStatus), LogLevelMs.Error, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
                }
            }
        }

        /// <summary>
        /// Each manager gets its own logger factory tagged with the stream ID, so its logs come
        /// back through Log for that stream. The two event subscriptions must be removed by whoever
        /// drops the manager, as LoadStreams does.
        /// </summary>
        private StreamManager CreateStreamManager(Guid streamId)
        {
            var loggerFactory = LoggerFactory.Create(builder =>
            {
                builder.AddProvider(new StreamLoggerProvider(streamId, this));
            });
            var readerFactory = new VlcProcessRecordReaderFactory(loggerFactory, 
                Path.Combine(PathTools.GetFullPathFromApplication(VlcPath)));
            var storage = _recordStoreFactory.GetStorage(streamId);
            var manager = new StreamManager(_recordOptions, readerFactory, storage, _timeProvider, loggerFactory);
            manager.NewRecordFileAvailable += StreamManager_NewRecordFileAvailable;
            manager.StatusChanged += StreamManager_StatusChanged;
            return manager;
        }

        /// <summary>
        /// Creates and initialises a manager for a stream not yet in storage; audio-type streams
        /// get the analysis tag so analysis and licence counting treat them as audio. The caller
        /// registers it in _currentStreams.
        /// </summary>
        private async Task<StreamManager> AddNewStreamManagerAsync(VideoStream stream)
        {
            var manager = CreateStreamManager(stream.VideoStreamId);

            var url = stream.VideoStreamUri;
            if (url.ToLowerInvariant().Contains("youtu"))
            {
                url = VideoTools.GetYoutubeUri(url);

            }
            var info = new StreamEntity
            {
                Id = stream.VideoStreamId,
                Name = stream.VideoStreamName,
                StreamUrl = url
            };

            if (stream.StreamType == MediaStreamType.Audio)
                info.Tags.Add(TagAnalyseAudiodetection);

            await manager.InitNewAsync(info);
            return manager;
        }

        private VideoStreamStatus GetStreamStatus(VideoStream videoStream, out string itemErr)
        {
            itemErr = null;
            if (!_isServerStarted)
                return VideoStreamStatus.Error;

            var sm = GetStreamManager(videoStream, out itemErr);
            return GetStreamStatus(sm);
        }

        /// <summary>
        /// Checks run in this order: stopped server or missing manager gives Error, not running
        /// gives Stopped, then Starting, Retrying and Recording; a running manager that is none of
        /// these gives Error.
        /// </summary>
        private VideoStreamStatus GetStreamStatus(StreamManager streamManager)
        {
            if (!_isServerStarted || streamManager == null)
                return VideoStreamStatus.Error;
            if (!streamManager.IsRunning)
                return VideoStreamStatus.Stopped;

            if (streamManager.IsStarting)
                return VideoStreamStatus.Starting;
            if (streamManager.IsWaitingRetry)
                return VideoStreamStatus.Retrying;
            if (streamManager.IsRecordingOk)
                return VideoStreamStatus.Recording;

            return VideoStreamStatus.Error;
        }

        /// <summary>
        /// An exception during the lookup becomes err text, is logged under the stream's ID, and
        /// null is returned.
        /// </summary>
        private StreamManager GetStreamManager(VideoStream videoStream, out string err)
        {
            err = null;
            if (!_isServerStarted)
                return null;

            try
            {
                return GetStreamManager(videoStream.VideoStreamId);
            }
            catch (Exception ex)
            {
                err = $"GetStreamManager error for stream {videoStream.VideoStreamName}/{videoStream.VideoStreamId}:\n{ExceptionTools.GetAllExceptionMessages(ex)}";
                Log(videoStream.VideoStreamId, nameof(GetStreamManager), LogLevelMs.Error, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
            }

            return null;
        }

        private StreamManager GetStreamManager(Guid streamId)
        {
            StreamManager sm = null;
            lock (CurrentStreamsSyncLock)
            {
                if (_currentStreams.ContainsKey(streamId))
                    sm = _currentStreams[streamId]?.Item1;
            }
            return sm;
        }

        /// <summary>
        /// Builds the client view of a sequence; an unfinished one gets DateTime.MaxValue as end
        /// time. For audio streams it loads the record's file rows, derives the level steps from
        /// them and returns the rows through the out parameter for speech-to-text; for other
        /// streams the out value is null.
        /// </summary>
        private VideoStreamSequence GetNewVideoStreamSequence(VideoStream videoStream, SequenceResult sequence, long recordId, out List<MediaRecordFile> mediaRecordFiles)
        {
            mediaRecordFiles = null;
            var vs = new VideoStreamSequence
            {
                VideoStreamId = videoStream.VideoStreamId,
                SequenceId = sequence.Id,
                StartTime = sequence.FirstDateTime,
                EndTime = sequence.LastDateTime ?? DateTime.MaxValue,
                Url = GetRecordSequenceUrl(videoStream.VideoStreamId, sequence.Id)
            };

            if (videoStream.StreamType == MediaStreamType.Audio)
            {
                mediaRecordFiles = _db.MediaRepo.GetAllMediaRecordFiles(recordId)?.ToList();
                if (!mediaRecordFiles.IsNullOrEmpty())
                {
                    vs.AudioLevels = GetAllAudioLevels(mediaRecordFiles, sequence.LastDateTime);
                }
            }

            return vs;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Timer callback: broadcasts service info on a significant change, forwards queued
        /// sequences, writes buffered logs, notifies clients of changed streams and reapplies the
        /// recording timeout. The finally block always schedules the next tick 5 s later.
        /// </summary>
        private void RefreshStatus()
        {
            try
            {
                if (!_isServerStarted)
                    return;

                var serviceInfo = GetServiceInfo();
                // Free space is compared after truncation to whole percent, so 42.9 and 42.1 count
                // as equal; progress must move by more than half a point or switch to or from NaN.
                var isChanged = _serviceInfo == null ||
                    ((int)_serviceInfo.FreeSpace != (int)serviceInfo.FreeSpace) ||
                    Math.Abs(_serviceInfo.Progress - serviceInfo.Progress) > 0.5 ||
                    double.IsNaN(_serviceInfo.Progress) != double.IsNaN(serviceInfo.Progress) ||
                    _serviceInfo.DriveName != serviceInfo.DriveName ||
                    _serviceInfo.RecordingCount != serviceInfo.RecordingCount;

                // A copy is stored for the next comparison.
                _serviceInfo = (VideoStreamServiceInfo)serviceInfo.Clone();

                if (isChanged)
                    SendStatusToAllClient();

                var sequences = new List<VideoStreamSequence>();
                while (true)
                {
                    if (!_sequenceQueue.TryDequeue(out var sequence))
                        break;

                    sequences.Add(sequence);
                }

                if (!sequences.IsNullOrEmpty())
                {
                    var msg = new WcfMsgGetVideoStreamSequences(null)
                    {
                        Result = new WcfMsgGetVideoStreamSequences.Results(sequences, null)
                    };
                    Mdl.GrpcServer.SendToAllClient(msg);
                }

                // The queue may hold the same ID many times; each is collected once.
                var streamIds = new List<Guid>();
                while (true)
                {
                    if (!_streamStatusQueue.TryDequeue(out var streamId))
                        break;

                    if (!streamIds.Contains(streamId))
                        streamIds.Add(streamId);
                }

                if (!streamIds.IsNullOrEmpty())
                {
                    foreach (var streamId in streamIds)
                    {
                        var sm = GetStreamManager(streamId);
                        if (sm != null)
                        {
                            var recordId = 0L;
                            // Logs are flushed only when the stream's current sequence has a
                            // database record; otherwise they stay buffered for a later tick.
                            var currentId = sm.GetCurrentSequenceId();
                            if (currentId != null)
                                recordId = _db.MediaRepo.GetMediaRecordInfo(streamId, currentId.Value)?.Id ?? 0;

                            if (recordId > 0)
                            {
                                var logs = new List<string>();
                                lock (StreamLogsSyncLock)
                                {
                                    // Copied and cleared under the lock so lines logged meanwhile
                                    // are kept for the next tick.
                                    if (_streamLogs.ContainsKey(streamId))
                                    {
                                        logs.AddRange(_streamLogs[streamId]);
                                        _streamLogs[streamId].Clear();
                                    }
                                }
                                if (!logs.IsNullOrEmpty())
                                {
                                    var log = _db.MediaRepo.GetMediaRecordLog(streamId, recordId);
                                    if (log == null)
                                    {
                                        log = new MediaRecordLog
                                        {
                                            StreamId = streamId,
                                            RecordId = recordId
                                        };
                                    }

                                    // Each line is appended to the stored text on a new line; for
                                    // a new log the seed is null, so the text starts with a line
                                    // break.
                                    log.Logs = logs.Aggregate(log.Logs, (concat, s) => concat + Environment.NewLine + s);
                                    _db.MediaRepo.SetMediaRecordLog(log);
                                }
                            }
                        }
                    }

                    var msg = new WcfMsgGetVideoStreamUpdatedStatus(null)
                    {
                        Result = new WcfMsgGetVideoStreamUpdatedStatus.Results(streamIds, null)
                    };
                    Mdl.GrpcServer.SendToAllClient(msg);
                }

                // Picks up changes to the configured timeout, converting seconds to milliseconds.
                _recordOptions.RecordingTimeout = Mdl.SrvConfig.Config.RecordingTimeout * 1000;
            }
            catch (Exception ex)
            {
                Logger.Error("RefreshStatus error: " + ExceptionTools.GetAllExceptionMessages(ex));
            }
            finally
            {
                _timerStatus.Change(5000, Timeout.Infinite);
            }
        }

        private void SendStatusToAllClient()
        {
            var msg = new WcfMsgGetVideoStreamServiceInfo(null)
            {
                Result = new WcfMsgGetVideoStreamServiceInfo.Results(
                    GetServiceInfo(out var err), err)
            };
            Mdl.GrpcServer.SendToAllClient(msg);
        }

        /// <summary>
        /// Each new file queues a status update and starts an analysis attempt; ProcessStream
        /// returns early when a run for this stream is already in flight.
        /// </summary>
        private void StreamManager_NewRecordFileAvailable(object sender, EventArgs e)
        {
            if (sender is StreamManager sm)
            {
                _streamStatusQueue.Enqueue(sm.Stream.Id);
                ProcessStream(sm);
            }
        }

        /// <summary>
        /// Queues a status update; when an audio-detection stream stops, its last recorded sequence
        /// is also queued for broadcast so clients receive the final version.
        /// </summary>
        private void StreamManager_StatusChanged(object sender, EventArgs e)
        {
            if (sender is StreamManager sm)
            {
                _streamStatusQueue.Enqueue(sm.Stream.Id);

                if (!sm.IsRunning && sm.Stream.Tags.Contains(TagAnalyseAudiodetection))
                {
                    var seq = sm.GetLastRecordedSequence();
                    if (seq != null)
                    {
                        var vs = GetVideoStream(sm.Stream.Id);
                        if (vs != null)
                        {
                            var record = _db.MediaRepo.GetMediaRecordInfo(vs.VideoStreamId, seq.Id);
                            if (record != null)
                            {
                                var videoStreamSequence = GetNewVideoStreamSequence(vs, seq, record.Id, out var _);
                                _sequenceQueue.Enqueue(videoStreamSequence);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses which sequences of a stream to analyse and starts ProcessSequences on the thread
        /// pool. A running stream gives its current recording sequence, a stream that has just
        /// stopped gives its last recorded one so final files are picked up, and forced sequences
        /// of the stream are added when not already chosen.
        /// </summary>
        private void ProcessStream(StreamManager streamManager)
        {
            var streamId = streamManager.Stream.Id;
            // Early exit avoids starting a second run while one is active; ProcessSequences
            // repeats the check under the same lock before claiming, because this check and the
            // claim are separate steps.
            lock (ProcessingIdsSyncLock)
            {
                if (_processingIds.Contains(streamId))
                    return;
            }

            var sequencesToProcess = new List<SequenceResult>();
            List<Guid> forceAnalysisSequences = null;
            // A copy, so the background run works on a fixed list while StartAudioStreamAnalysis
            // may add more.
            lock (CurrentStreamsSyncLock)
            {
                forceAnalysisSequences = new List<Guid>(_forceAnalysisSequences);
            }

            Tuple<StreamManager, List<string>> previous;
            bool wasRunning;
            var isRunningNow = streamManager.IsRunning;
            lock (CurrentStreamsSyncLock)
            {
                // The previous tuple carries the file names seen in the last pass and is handed to
                // ProcessSequences.
                previous = _currentStreams.ContainsKey(streamId) ? _currentStreams[streamId] : null;
                wasRunning = _lastRunningStates.TryGetValue(streamId, out var lastRunning) && lastRunning;
                // The current state is stored before the decision, so the next call compares
                // against this one.
                _lastRunningStates[streamId] = isRunningNow;
            }

            var stopping = false;
            // The running state seen on the previous pass is compared with the current one, so
            // this flag is set when the stream was running before and is stopped now.
            if (!isRunningNow && previous != null && wasRunning)
            {
                // streaming just stopped
                stopping = true;
            }

            try
            {
                SequenceResult seq = null;
                if (streamManager.IsRunning)
                    seq = streamManager.GetRecordingSequence();
                else if (stopping)
                    seq = streamManager.GetLastRecordedSequence();

                if (seq != null)
                    sequencesToProcess.Add(seq);

                if (!forceAnalysisSequences.IsNullOrEmpty())
                {
                    var allSequences = streamManager.GetRecordSequences();
                    if (!allSequences.IsNullOrEmpty())
                    {
                        foreach (var sequence in allSequences)
                        {
                            if (sequencesToProcess.All(x => x.Id != sequence.Id) && 
                                forceAnalysisSequences.Contains(sequence.Id))
                            {
                                sequencesToProcess.Add(sequence);
                            }
                        }
                    }
                }

                if (!sequencesToProcess.IsNullOrEmpty())
                {
                    // Reloaded so the slot limit follows the current configuration.
                    _maxThreads = Mdl.SrvConfig.Config.AnalysisThreads;
                    Task.Run(() => ProcessSequences(streamManager, sequencesToProcess, forceAnalysisSequences, previous));
                }
            }
            catch (Exception ex)
            {
                Log(streamId, nameof(ProcessStream), LogLevelMs.Warning, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
            }
        }

        /// <summary>
        /// Analysis run for one stream, holding one slot from WaitProcessThread. For each sequence
        /// it ensures the database record row; for audio-detection streams it analyses files new
        /// since the last pass, or all files when forced, queues the updated sequence and may start
        /// speech-to-text. The slot and the stream claim are released in finally, early returns
        /// included.
        /// </summary>
        private async void ProcessSequences(StreamManager streamManager, List<SequenceResult> sequencesToProcess, 
            List<Guid> forceAnalysisSequences, Tuple<StreamManager, List<string>> previous)
        {
            var streamId = streamManager.Stream.Id;
            lock (ProcessingIdsSyncLock)
            {
                if (_processingIds.Contains(streamId))
                    return;

                _processingIds.Add(streamId);
            }
            try
            {
                // Blocks until a slot is free; EndProcessThread in finally releases it, also when
                // no matching VideoStream is found.
                WaitProcessThread();
                var vs = GetVideoStream(streamId);
                if (vs == null)
                    return;

                var processedFiles = new List<string>();
                // All sequences of a stream share the stream's folder, the same layout GetFilePath
                // checks against.
                var path = Path.Combine(_recordPath, streamId.ToString());
                var isAudioDetection = streamManager.Stream.Tags.Contains(TagAnalyseAudiodetection);
                foreach (var sequence in sequencesToProcess)
                {
                    // update the file index
                    var recordInfo = UpdateRecordInfo(vs, sequence, path);

                    if (isAudioDetection)
                    {
                        var force = !forceAnalysisSequences.IsNullOrEmpty() && forceAnalysisSequences.Contains(sequence.Id);
                        var list = await GetFileList(streamManager, sequence.Id);
                        // Runs when there are files and either no previous list exists, the list
                        // grew since the last pass, or the sequence is forced.
                        if (!list.IsNullOrEmpty() && 
                            ((previous?.Item2 == null || list.Count > previous.Item2.Count) || force))
                        {
                            // Running offset of each file inside the sequence: durations 15, 15
                            // and 12 give offsets 0, 15 and 30.
                            var fileStartTime = 0.0;
                            var isNew = false;
                            foreach (var file in list)
                            {
                                // Short-circuit: ProcessRecordFile is called only for files
                                // missing from the previous list, or for all files when forced,
                                // while the offset still advances for every file.
                                if ((((previous?.Item2 == null || !previous.Item2.Contains(file.Item1)) || force) &&
                                    ProcessRecordFile(vs, recordInfo.Id, sequence, Path.Combine(path, file.Item1), fileStartTime, file.Item2)))
                                {
                                    processedFiles.Add(file.Item1);
                                    isNew = true;
                                }

                                fileStartTime += file.Item2;
                            }
                            if (isNew)
                            {
                                var videoStreamSequence = GetNewVideoStreamSequence(vs, sequence, recordInfo.Id, out var mediaRecordFiles);
                                _sequenceQueue.Enqueue(videoStreamSequence);
                                
                                // Transcription needs the licence permission, the configuration
                                // switch and at least one level step, and runs on its own task.
                                if (LicenseInformation.Instance.GetPermission(LorroRixPermissions.AudioToTextRahmen)
                                    && Mdl.SrvConfig.Config.EnableSpeechToText 
                                    && !videoStreamSequence.AudioLevels.IsNullOrEmpty())
                                {
                                    Task.Run(() => CreateTextMessages(vs, videoStreamSequence, recordInfo, mediaRecordFiles));
                                }
                            }
                        }
                    }
                }

                if (isAudioDetection)
                {
                    lock (CurrentStreamsSyncLock)
                    {
                        // Forced marks for the sequences just processed are removed so later
                        // passes don't redo them.
                        if (!sequencesToProcess.IsNullOrEmpty() && !forceAnalysisSequences.IsNullOrEmpty())
                        {
                            _forceAnalysisSequences = _forceAnalysisSequences
                                .Where(x => sequencesToProcess.All(y => y.Id != x))
                                .ToList();
                        }

                        // The files processed in this pass become Item2, which the next pass
                        // compares against.
                        if (!_currentStreams.ContainsKey(streamId))
                            _currentStreams.Add(streamId, new Tuple<StreamManager, List<string>>(streamManager, processedFiles));
                        else
                            _currentStreams[streamId] = new Tuple<StreamManager, List<string>>(streamManager, processedFiles);
                    }
                }
            }
            catch (Exception ex)
            {
                Log(streamId, nameof(ProcessSequences), LogLevelMs.Warning, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
            }
            finally
            {
                EndProcessThread();
                lock (ProcessingIdsSyncLock)
                {
                    _processingIds.Remove(streamId);
                }
            }
        }

        /// <summary>
        /// Linear search of the list loaded by LoadAllEventsStreams; null before the first Start or
        /// for an unknown ID.
        /// </summary>
        private VideoStream GetVideoStream(Guid streamId)
        {
            return _allStreams?.FirstOrDefault(x => x.VideoStreamId == streamId);
        }

        /// <summary>
        /// Replaces the list with the streams of every event, in event order.
        /// </summary>
        private void LoadAllEventsStreams()
        {
            _allStreams = new List<VideoStream>();
            var events = Mdl.SrvEventSession.GetAllEvents();
            foreach (var ev in events)
                _allStreams.AddRange(ev.VideoStreams);
        }

        /// <summary>
        /// Names and durations in seconds of a sequence's files in slice order, so 15,000,000 µs
        /// becomes 15.0; on failure it logs and returns what was gathered, possibly nothing.
        /// </summary>
        private async Task<List<Tuple<string, double>>> GetFileList(StreamManager streamManager, Guid sequenceId)
        {
            var list = new List<Tuple<string, double>>();
            try
            {
                using var slice = await streamManager.SliceRecordSequenceAsync(sequenceId, null, null);
                foreach (var item in slice.RecordFiles)
                {
                    list.Add(new Tuple<string, double>(item.FileNumber.FileNumberToFileName(), item.MicrosecondDuration / 1000000.0));
                }
            }
            catch(Exception ex)
            {
                Log(streamManager.Stream.Id, nameof(GetFileList), LogLevelMs.Warning, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
            }

            return list;
        }

        /// <summary>
        /// Finds or creates the record row for the stream and sequence, with the car resolved by
        /// number, and keeps times, car, folder and session in step. Clients are told only on
        /// insert or change; the row returned carries the database ID.
        /// </summary>
        private MediaRecordInfo UpdateRecordInfo(VideoStream stream, SequenceResult sequence, string filesPath)
        {
            var recordInfo = _db.MediaRepo.GetMediaRecordInfo(stream.VideoStreamId, sequence.Id);

            long carId = 0;
            if (!string.IsNullOrEmpty(stream.CarNumber))
            {
                // The car list is cached per event and reloaded when the configured current event
                // changes.
                if (_currentEventId != Mdl.SrvConfig.Config.CurrentEventId)
                {
                    _currentEventId = Mdl.SrvConfig.Config.CurrentEventId;
                    _cars = Mdl.SrvCarDriver.GetAllCars(Mdl.SrvConfig.Config.CurrentEventId)?.ToList();
                }

                if (!_cars.IsNullOrEmpty())
                {
                    // No match, or no car number at all, leaves carId at 0.
                    var car = _cars.FirstOrDefault(x => x.CarNumber == stream.CarNumber);
                    if (car != null)
                        carId = car.Id;
                }
            }

            var needUpdate = false;
            if (recordInfo == null)
            {
                recordInfo = new MediaRecordInfo
                {
                    StreamId = stream.VideoStreamId,
                    StreamName = stream.VideoStreamName,
                    StreamUri = stream.VideoStreamUri,
                    RaceStartTime = stream.RaceStartTime,
                    SequenceId = sequence.Id,
                    SessionId = Mdl.SrvConfig.Config.CurrentSessionId,
                    CarId = carId,
                    FilesPath = filesPath,
                    StartTime = sequence.FirstDateTime,
                    EndTime = sequence.LastDateTime
                };

                // The returned row carries the database-assigned ID that file and message rows
                // refer to.
                recordInfo = _db.MediaRepo.SetMediaRecordInfo(recordInfo);
                needUpdate = true;
            }
            else if (recordInfo.StartTime != sequence.FirstDateTime 
                || recordInfo.EndTime != sequence.LastDateTime
                || recordInfo.CarId != carId
                || recordInfo.FilesPath != filesPath
                || recordInfo.SessionId != Mdl.SrvConfig.Config.CurrentSessionId)
            {
                recordInfo.StartTime = sequence.FirstDateTime;
                recordInfo.EndTime = sequence.LastDateTime;
                recordInfo.CarId = carId;
                recordInfo.FilesPath = filesPath;
                recordInfo.SessionId = Mdl.SrvConfig.Config.CurrentSessionId;
                _db.MediaRepo.SetMediaRecordInfo(recordInfo);
                needUpdate = true;
            }

            // Send WcfMsgSetMediaRecordInfos to all clients if needed
            if (needUpdate)
            {
                var msg = new WcfMsgSetMediaRecordInfos(null)
                {
                    Result = new WcfMsgSetMediaRecordInfos.Results(new[] { recordInfo }, Guid.Empty, null)
                };
                Mdl.GrpcServer.SendToAllClient(msg);
            }

            return recordInfo;
        }

        /// <summary>
        /// Returns true when the file's row exists after the call; false when the file can't be
        /// opened or is empty, which sets the status to GetAudioLevelEdges, or when analysis
        /// throws, which is logged.
        /// </summary>
        private bool ProcessRecordFile(VideoStream stream, long recordId, SequenceResult sequence, 
            string fileName, double fileStartTime, double fileDuration)
        {
            var ok = false;
            try
            {
                using FileStream s = File.OpenRead(fileName);
                // A missing file, or one that can't be opened or has no bytes yet, fails here and
                // is tried again on a later pass.
                ok = s.Length > 0;
            }
            catch { }

            if (!ok)
            {
                SetAudioAnalysisStatus(stream.VideoStreamId, AudioAnalysisStatus.GetAudioLevelEdges);
                return false;
            }

            try
            {
                UpdateRecordFile(stream.VideoStreamId, recordId, sequence, fileName, fileStartTime, fileDuration);
                return true;
            }
            catch(Exception ex)
            {
                Log(stream.VideoStreamId, nameof(ProcessRecordFile), LogLevelMs.Warning, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
            }
            return false;
        }

        /// <summary>
        /// Stores the audio analysis of one file once; a file whose name already has a row in the
        /// record is skipped. Raw levels and edges use the configured threshold and minimum audio
        /// and silence durations, and the detected seconds are added to the stream's totals.
        /// </summary>
        private void UpdateRecordFile(Guid streamId, long recordId, SequenceResult sequence, string fileName, double fileStartTime, double fileDuration)
        {
            var rs = _db.MediaRepo.GetMediaRecordFile(recordId, Path.GetFileName(fileName));
            if (rs != null)
                return;

            SetAudioAnalysisStatus(streamId, AudioAnalysisStatus.GetAudioLevel);

            var levels = AudioHelper.GetAudioLevel(fileName, AudioAnalysisFreq);
            // With no levels no row is stored, so a later pass tries the file again.
            if (levels == null)
                return;

            // Edges are timed from the sequence start plus the file's offset: a sequence starting
            // at 10:00:00 with offset 30 gives edges from 10:00:30.
            var startTime = sequence.FirstDateTime.AddSeconds(fileStartTime);
            var threshold = Mdl.SrvConfig.Config.AudioSilenceThreshold;
            var minAudioDuration = Mdl.SrvConfig.Config.AudioMinDuration;
            var minSilenceDuration = Mdl.SrvConfig.Config.AudioMinSilenceDuration;
            var list = AudioHelper.GetAudioLevelEdges(levels, AudioAnalysisFreq, startTime, threshold, minAudioDuration, minSilenceDuration);
            rs = new MediaRecordFile
            {
                RecordId = recordId,
                FileName = Path.GetFileName(fileName),
                StartTime = fileStartTime,
                Duration = fileDuration,
                RawAudioLevels = levels,
                AudioLevels = new ListCloneable<AudioLevel>()
            };
            rs.AudioLevels.AddRange(list);
            _db.MediaRepo.SetMediaRecordFile(rs);

            var seconds = GetDetectedSeconds(list, startTime, fileDuration);
            SetAudioAnalysisStatus(streamId, AudioAnalysisStatus.GetAudioLevelEdges, seconds);
        }

        /// <summary>
        /// Scans a sequence's level steps for sound spans and starts a CreateTextMessage task for
        /// each span with no stored message. One scan per sequence runs at a time, and a slot is
        /// held only while scanning.
        /// </summary>
        private void CreateTextMessages(VideoStream stream, VideoStreamSequence sequence, MediaRecordInfo mediaRecordInfo, List<MediaRecordFile> mediaRecordFiles)
        {
            if (sequence == null || mediaRecordInfo == null || mediaRecordFiles.IsNullOrEmpty())
                return;

            var sequenceId = sequence.SequenceId;
            lock (_audioAnalysisSyncLock)
            {
                if (_audioAnalysisSequenceIds.Contains(sequenceId))
                    return;
                _audioAnalysisSequenceIds.Add(sequenceId);
            }

            try
            {
                WaitProcessThread();

                // The configured sampling rate name is mapped to its enum; when that value isn't
                // an int, 8000 is used.
                var samplingRate = (EnumTools.GetEnumValue<SamplingRate>(Mdl.SrvConfig.Config.SamplingRate) as int?) ?? 8000;
                var language = EnumTools.GetEnumValue<Language>(stream.Language)?.ToString();

                var lastLevel = 0.0;
                var lastTime = DateTime.MinValue;
                // A rising edge remembers the start and a falling edge closes the span. With the
                // steps from GetAllAudioLevels, a span ends 1 ms after its last level-1 point; a
                // span still open at the end of the list gets no message in this pass.
                foreach (var audio in sequence.AudioLevels)
                {
                    if (lastLevel <= 0 && audio.Level > 0)
                    {
                        lastLevel = audio.Level;
                        lastTime = audio.TimeStamp;
                    }
                    else if (lastLevel > 0 && audio.Level <= 0)
                    {
                        lastLevel = audio.Level;
                        var endTimeStamp = audio.TimeStamp;
                        if (_db.TextMessageRepo.GetTextMessageByRecordAndTime(mediaRecordInfo.Id, lastTime, endTimeStamp) == null)
                        {
                            // Copied so each task keeps its own start, since lastTime changes as
                            // the loop goes on.
                            var startTimeStamp = lastTime;
                            Task.Run(() => CreateTextMessage(sequence, mediaRecordInfo, mediaRecordFiles, startTimeStamp, endTimeStamp, samplingRate, language));
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Log(stream.VideoStreamId, nameof(CreateTextMessages), LogLevelMs.Warning, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
            }
            finally
            {
                EndProcessThread();
                lock (_audioAnalysisSyncLock)
                {
                    _audioAnalysisSequenceIds.Remove(sequenceId);
                }
            }
        }

        /// <summary>
        /// Transcribes one span: picks the files overlapping it, joins their audio from the span
        /// start into a temporary file (capped at MaxAudioLength), calls speech-to-text with
        /// retries, then stores and broadcasts the message and adds the duration to the transcribed
        /// totals. Runs for the same sequence and start are kept from overlapping.
        /// </summary>
        private void CreateTextMessage(VideoStreamSequence sequence, MediaRecordInfo mediaRecordInfo, List<MediaRecordFile> mediaRecordFiles,
            DateTime startTimeStamp, DateTime endTimeStamp, int samplingRate, string language)
        {
            lock (_audioAnalysisSyncLock)
            {
                if (_audioAnalysisTextMessages.Any(x => x.sequenceId == sequence.SequenceId && x.start == startTimeStamp))
                    return;
                _audioAnalysisTextMessages.Add((sequence.SequenceId, startTimeStamp));
            }

            try
            {
                WaitProcessThread();

                var fileNames = new List<string>();
                var firstFileTime = DateTime.MinValue;
                // Files are taken in offset order, with times from the sequence start plus
                // offsets; a file is kept when it contains the span start or end or lies wholly
                // inside the span. Example: span 20–35 s and files 0–15, 15–30 and 30–42 keep the
                // second and third, with first file time 15 s.
                foreach (var file in mediaRecordFiles.OrderBy(x => x.StartTime))
                {
                    var fileStart = sequence.StartTime.AddSeconds(file.StartTime);
                    var fileEnd = sequence.StartTime.AddSeconds(file.StartTime + file.Duration);
                    if (DateTimeHelper.IsBetween(startTimeStamp, fileStart, fileEnd)
                        || DateTimeHelper.IsBetween(endTimeStamp, fileStart, fileEnd)
                        || (startTimeStamp < fileStart && endTimeStamp > fileEnd))
                    {
                        if (fileNames.Count == 0)
                            firstFileTime = fileStart;
                        fileNames.Add(Path.Combine(mediaRecordInfo.FilesPath, file.FileName));
                    }

                    // Files further on start later still, so the loop stops.
                    if (fileStart > endTimeStamp)
                        break;
                }

                if (!fileNames.IsNullOrEmpty())
                {
                    // Offset of the span inside the joined audio: 20 s − 15 s = 5 s in the example
                    // above.
                    var offset = startTimeStamp - firstFileTime;
                    var duration = endTimeStamp - startTimeStamp;
                    if (duration > MaxAudioLength)
                        duration = MaxAudioLength;

                    var tempFile = Path.GetTempFileName();
                    try
                    {
                        if (AudioHelper.JoinAudioFiles(fileNames, tempFile, offset, duration, samplingRate))
                        {
                            SetAudioAnalysisStatus(mediaRecordInfo.StreamId, AudioAnalysisStatus.GetTextFromSpeech);

                            string text;
                            var random = new Random();
                            var retry = 0;
                            // Retries while the reply contains the throttling marker, waiting 100
                            // to 499 ms each time; at most 32 calls are made, since the loop
                            // breaks once retry exceeds 30.
                            while (true)
                            {
                                text = AudioHelper.GetTextFromSpeech(tempFile, language);
                                if (text == null || !text.Contains("TooManyRequest") || retry > 30)
                                    break;

                                Thread.Sleep(random.Next(100, 500));
                                retry++;
                            }

                            // An empty reply stores "???" so the span counts as handled; a reply
                            // containing "ERROR:" is thrown, and the catch below logs it and sets
                            // the status to Error without storing a message.
                            if (string.IsNullOrEmpty(text))
                                text = "???";
                            else
                            {
                                var errorIndex = text.IndexOf("ERROR:");
                                if (errorIndex >= 0)
                                    throw new ApplicationException(text.Substring(errorIndex));
                            }

                            var message = new TextMessage
                            {
                                SessionId = mediaRecordInfo.SessionId,
                                CarId = mediaRecordInfo.CarId,
                                RecordId = mediaRecordInfo.Id,
                                StartTime = startTimeStamp,
                                EndTime = endTimeStamp,
                                Text = text,
                                From = mediaRecordInfo.StreamName
                            };
                            _db.TextMessageRepo.SetTextMessage(message);

                            // Transcribed seconds use the capped duration, so a 90 s span adds 60.
                            SetAudioAnalysisStatus(mediaRecordInfo.StreamId, AudioAnalysisStatus.SetTextMessage, 0, duration.TotalSeconds);

                            var msg = new WcfMsgSetTextMessages(null)
                            {
                                Result = new WcfMsgSetTextMessages.Results(new[] { message }, Guid.Empty, null)
                            };
                            Mdl.GrpcServer.SendToAllClient(msg);
                        }
                    }
                    finally
                    {
                        // The delete is tried up to AudioAnalysisFreq times, 200 ms apart, while
                        // it fails with IOException; other exceptions reach the outer catch.
                        var retries = AudioAnalysisFreq;
                        while (retries-- > 0)
                        {
                            try
                            {
                                File.Delete(tempFile);
                                break;
                            }
                            catch (IOException)
                            {
                                Thread.Sleep(200);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Log(sequence.VideoStreamId, nameof(CreateTextMessage), LogLevelMs.Warning, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
                SetAudioAnalysisStatus(mediaRecordInfo.StreamId, AudioAnalysisStatus.Error);
            }
            finally
            {
                EndProcessThread();
                lock (_audioAnalysisSyncLock)
                {
                    _audioAnalysisTextMessages.Remove((sequence.SequenceId, startTimeStamp));
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling every 50 ms until fewer than _maxThreads slots are
        /// held, then takes one; it counts as waiting meanwhile. Each call must be paired with
        /// EndProcessThread.
        /// </summary>
        private void WaitProcessThread()
        {
            lock (ProcessThreadCountSyncLock)
            {
                _waitingThreadCount++;
            }

            while (true)
            {
                lock (ProcessThreadCountSyncLock)
                {
                    if (_processThreadCount < _maxThreads)
                    {
                        _processThreadCount++;
                        _waitingThreadCount--;
                        break;
                    }
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Releases a slot, never going below zero.
        /// </summary>
        private void EndProcessThread()
        {
            lock (ProcessThreadCountSyncLock)
            {
                if (_processThreadCount > 0)
                    _processThreadCount--;
            }
        }

        /// <summary>
        /// Base URL followed by stream/&lt;stream id&gt;/&lt;sequence id&gt;/hls.m3u8.
        /// </summary>
        private string GetRecordSequenceUrl(Guid streamId, Guid sequenceId)
        {
            return $"{DefBaseUrl}stream/{streamId}/{sequenceId}/hls.m3u8";
        }

        /// <summary>
        /// Converts a legacy metadata.json into index.rec once per stream folder, skipping folders
        /// that already have the index or lack the old file; errors are logged.
        /// </summary>
        private void ConvertFromCamBox(Guid streamId)
        {
            try
            {
                var streamPath = Path.Combine(_recordPath, streamId.ToString());
                var oldFileName = Path.Combine(streamPath, "metadata.json");
                var newFileName = Path.Combine(streamPath, "index.rec");
                if (File.Exists(oldFileName) && !File.Exists(newFileName))
                {
                    using var file = File.Open(oldFileName, FileMode.Open);
                    using var reader = new StreamReader(file);

                    var camBoxStreamInfo = JsonConvert.DeserializeObject<CamBoxMetadataJson>(reader.ReadToEnd());

                    var streamInfo = new StreamConfigurationEntity
                    {
                        Stream = {
                            Id = streamId,
                            StreamUrl = camBoxStreamInfo.StreamModel.StreamUrl,
                        },
                        LastFileNumber = camBoxStreamInfo.LastFileNumber
                    };

                    if (!camBoxStreamInfo.StreamModel.Tags.IsNullOrEmpty())
                        streamInfo.Stream.Tags.AddRange(camBoxStreamInfo.StreamModel.Tags);

                    if (!camBoxStreamInfo.RecordSliceList.IsNullOrEmpty())
                    {
                        foreach (var camSlice in camBoxStreamInfo.RecordSliceList)
                        {
                            var sequence = new RecordSequenceEntity
                            {
                                Id = camSlice.Id
                            };

                            var firstFileNumber = 0;
                            long? lastPcr = 0;

                            if (!camSlice.Files.IsNullOrEmpty())
                            {
                                // Files are taken in first-PCR order; the first name that parses,
                                // such as "12.ts", gives the first file number 12, and lastPcr
                                // ends as the last file's value. Each file entry keeps only its
                                // first PCR.
                                foreach (var camFile in camSlice.Files.OrderBy(x => x.FirstPcr))
                                {
                                    if (camFile.FileName != null && 
                                        int.TryParse(camFile.FileName.Replace(".ts", string.Empty), out var f))
                                    {
                                        if (firstFileNumber == 0)
                                            firstFileNumber = f;
                                    }

                                    sequence.Files.Add(new RecordFileEntity
                                    {
                                        FirstPcrMicroSec = camFile.FirstPcr,
                                    });
                                    lastPcr = camFile.LastPcr;
                                }
                            }

                            sequence.FirstFileNumber = firstFileNumber;
                            sequence.FirstPcrReference = camSlice.FirstDateTime;
                            sequence.LastPcrMicroSec = lastPcr;

                            if (!camSlice.MetadataList.IsNullOrEmpty())
                            {
                                foreach (var camMetadata in camSlice.MetadataList)
                                {
                                    sequence.MetadataList.Add(new MetadataEntity
                                    {
                                        Id = camMetadata.Id,
                                        Type = camMetadata.Type,
                                        Data = camMetadata.Data,
                                        Timestamp = camMetadata.Timestamp,
                                    });
                                }
                            }

                            streamInfo.Sequences.Add(sequence);
                        }
                    }

                    var newData = JsonConvert.SerializeObject(streamInfo);
                    // FileMode.Create overwrites any existing file.
                    using var newFile = File.Open(newFileName, FileMode.Create);
                    using var writer = new StreamWriter(newFile, Encoding.UTF8);
                    writer.Write(newData);
                    writer.Flush();
                }
            }
            catch (Exception ex)
            {
                Log(streamId, nameof(ConvertFromCamBox), LogLevelMs.Error, 0, ExceptionTools.GetAllExceptionMessages(ex), ex, null);
            }
        }

        /// <summary>
        /// Snapshot of availability, number of managers recording well, overall status, drive, free
        /// space percentage and progress; when the server is stopped only availability is set.
        /// </summary>
        private VideoStreamServiceInfo GetServiceInfo()
        {
            var info = new VideoStreamServiceInfo();

            info.IsAvailable = _isServerStarted;
            if (_isServerStarted)
            {
                lock (CurrentStreamsSyncLock)
                {
                    info.RecordingCount = _currentStreams.Count(x => x.Value.Item1.IsRecordingOk);
                    info.Status = GetGlobalStatus(_currentStreams.Select(x => x.Key), out var _);
                }

                var driveName = Path.GetPathRoot(_recordPath);
                info.DriveName = driveName;

                // The drive is matched by root name; when none matches, FreeSpace keeps its
                // default.
                var drive = DriveInfo.GetDrives().FirstOrDefault(x => x.Name == driveName);
                if (drive != null && drive.TotalSize > 0)
                    info.FreeSpace = (100.0 * drive.AvailableFreeSpace) / drive.TotalSize;

                double progress = double.NaN;
                lock (ProcessThreadCountSyncLock)
                {
                    // Progress is the share of workers holding a slot: 2 running and 6 waiting
                    // give (1 − 6/8) × 100 = 25; NaN when none is running.
                    if(_processThreadCount > 0)
                        progress = (1 - (double)_waitingThreadCount / (_processThreadCount + _waitingThreadCount)) * 100;
                }
                info.Progress = progress;
            }

            return info;
        }

        /// <summary>
        /// Resolves the web host registered under this name and starts it on the port used in
        /// DefBaseUrl; a failure is logged and returns false, which leaves the server unstarted.
        /// </summary>
        private bool StartWebHost()
        {
            try
            {
                // start web host
                _webHost = Kernel.Resolve<WebApiHost>("MediaWebApiHost");
                _webHost.Start(7303, "*");
            }
            catch (Exception ex)
            {
                Logger.Warn("StartWebHost err : " + ExceptionTools.GetAllExceptionMessages(ex));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps Microsoft log levels to NLog levels; None and any other value map to Off.
        /// </summary>
        private NLog.LogLevel ConvertLogLevel(LogLevelMs logLevel)
        {
            var logLevelNlog = NLog.LogLevel.Off;
            switch (logLevel)
            {
                case LogLevelMs.Trace:
                    logLevelNlog = NLog.LogLevel.Trace;
                    break;
                case LogLevelMs.Debug:
                    logLevelNlog = NLog.LogLevel.Debug;
                    break;
                case LogLevelMs.Information:
                    logLevelNlog = NLog.LogLevel.Info;
                    break;
                case LogLevelMs.Warning:
                    logLevelNlog = NLog.LogLevel.Warn;
                    break;
                case LogLevelMs.Error:
                    logLevelNlog = NLog.LogLevel.Error;
                    break;
                case LogLevelMs.Critical:
                    logLevelNlog = NLog.LogLevel.Fatal;
                    break;
            }
            return logLevelNlog;
        }

        /// <summary>
        /// The first call for a stream creates its entry with the given values; later calls
        /// overwrite the step and add the seconds to the totals, queuing the stream only when
        /// something changed. Example: (GetAudioLevel, 10, 0) updated with GetAudioLevelEdges and
        /// 2.5 becomes (GetAudioLevelEdges, 12.5, 0).
        /// </summary>
        private void SetAudioAnalysisStatus(Guid streamId, AudioAnalysisStatus audioAnalysisStatus, double detectedSeconds = 0, double transcribedSeconds = 0)
        {
            lock (_audioAnalysisSyncLock)
            {
                if (!_audioAnalysisInfos.ContainsKey(streamId))
                {
                    _audioAnalysisInfos.Add(streamId, (audioAnalysisStatus, detectedSeconds, transcribedSeconds));

                    _streamStatusQueue.Enqueue(streamId);
                }
                else
                {
                    var infos = _audioAnalysisInfos[streamId];
                    if (infos.analysisStatus != audioAnalysisStatus || detectedSeconds != 0 || transcribedSeconds != 0)
                    {
                        infos.analysisStatus = audioAnalysisStatus;
                        infos.detectedSeconds += detectedSeconds;
                        infos.transcribedSeconds += transcribedSeconds;
                        _audioAnalysisInfos[streamId] = infos;
                        _streamStatusQueue.Enqueue(streamId);
                    }
                }
            }
        }

        /// <summary>
        /// Sums the spans where the level is above zero. When the list ends in sound, a closing
        /// zero at startTime plus length is appended to the given list itself. Example: 1 at 0 s, 0
        /// at 3 s, 1 at 5 s, with length 8, appends 0 at 8 s and returns 3 + 3 = 6.
        /// </summary>
        private double GetDetectedSeconds(List<AudioLevel> audioLevels, DateTime startTime, double length)
        {
            if (audioLevels.Count == 0)
                return 0;

            double totalDetectedSeconds = 0;
            var lastLevel = 0.0;
            var lastTime = DateTime.MinValue;
            if (audioLevels[audioLevels.Count - 1].Level > 0)
                audioLevels.Add(new AudioLevel { Level = 0, TimeStamp = startTime.AddSeconds(length) });
            foreach (var audio in audioLevels)
            {
                if (lastLevel <= 0 && audio.Level > 0)
                {
                    lastLevel = audio.Level;
                    lastTime = audio.TimeStamp;
                }
                else if (lastLevel > 0 && audio.Level <= 0)
                {
                    lastLevel = audio.Level;
                    var nt = audio.TimeStamp;
                    totalDetectedSeconds += (nt - lastTime).TotalSeconds;
                }
            }

            return totalDetectedSeconds;
        }

        /// <summary>
        /// Reduces level rows across files to on/off steps: a rising edge gives level 1, and a
        /// falling edge gives level 1 at its time plus level 0 one ms later. Levels 0, 0.4, 0.7, 0
        /// at 0, 1, 2, 3 s give 1 at 1 s, 1 at 3 s and 0 at 3.001 s. Sound still on at the end adds
        /// level 1 at endDateTime when it is later; a null end adds nothing.
        /// </summary>
        private ListCloneable<AudioLevel> GetAllAudioLevels(List<MediaRecordFile> mediaRecordFiles, DateTime? endDateTime)
        {
            if (mediaRecordFiles.IsNullOrEmpty())
                return null;

            var list = new ListCloneable<AudioLevel>();
            var currentLevel = false;
            var currentTime = DateTime.MaxValue;
            foreach (var mediaRecordFile in mediaRecordFiles)
            {
                if (mediaRecordFile.AudioLevels?.Any() ?? false)
                {
                    foreach (var audio in mediaRecordFile.AudioLevels)
                    {
                        // Exchange only level
                        currentTime = audio.TimeStamp;
                        if (audio.Level > 0 && currentLevel == false)
                        {
                            list.Add(new AudioLevel { TimeStamp = currentTime, Level = 1 });
                            currentLevel = true;
                        }
                        else if (audio.Level == 0 && currentLevel == true)
                        {
                            list.Add(new AudioLevel { TimeStamp = currentTime, Level = 1 });
                            list.Add(new AudioLevel { TimeStamp = currentTime.AddMilliseconds(1), Level = 0 });
                            currentLevel = false;
                        }
                    }
                }
            }

            if (currentLevel && endDateTime > currentTime)
                list.Add(new AudioLevel { TimeStamp = endDateTime.Value, Level = 1 });

            return list;
        }

        #endregion      
    }
}
