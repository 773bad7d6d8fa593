/*
 * Runs a live feed in two stages with one shared dispatch. Connect checks the config, clears the
 * cancel and stop flags, attaches the fifos through InitializeReplay, then calls TryConnect once a
 * second until it succeeds, is cancelled or runs out of tries. TryConnect reads the session, then
 * the initial state over HTTP, and only then starts the hub and registers its connection id, so
 * pushed updates land on top of a loaded state. _stopping, _isCancelled, _status and
 * _hubConnection are shared by the connect thread, hub callbacks and Disconnect.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Atom.Core;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using LorroRix.DataStream.Impl.Loggers;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.DataStream.Impl.TslTiming
{
    /// <summary>
    /// Live TSL timing web feed. The current state is read over HTTP ({TimingUrl}/{function}?raceCode=..),
    /// then the updates are pushed by a SignalR hub. Every message, read or pushed, is logged as
    /// "type;json" and goes through the same dispatch as a replayed one (TslTimingReplayer).
    /// </summary>
    public class TslTimingDataStream : TslTimingReplayer, IDataStream, IDisposable
    {
        private const string HubName = "livetiming";

        /// <summary>
        /// Read in this order by TryConnect after the session; each reply is dispatched with its
        /// function name as the message type.
        /// </summary>
        private static readonly string[] InitialData =
        {
            TslTimingMessageCodes.GetClasses,
            TslTimingMessageCodes.GetCompetitor,
            TslTimingMessageCodes.GetClassification,
            TslTimingMessageCodes.GetIntermediatesTimes,
            TslTimingMessageCodes.GetIntermediatesSpeeds,
        };

        /// <summary>
        /// One hub subscription per type; the first pushed argument is serialized compactly as the
        /// json, and a push without arguments gives null, which HandleMessage drops.
        /// </summary>
        private static readonly string[] PushedData =
        {
            TslTimingMessageCodes.AddIntermediate,
            TslTimingMessageCodes.UpdateResult,
            TslTimingMessageCodes.ControlBroadcast,
            TslTimingMessageCodes.CompetitorPitOut,
            TslTimingMessageCodes.UpdateSession,
            TslTimingMessageCodes.UpdateSector,
            TslTimingMessageCodes.RemoveCompetitor,
            TslTimingMessageCodes.UpdateClass,
            TslTimingMessageCodes.RemoveClass,
        };

        /// <summary>
        /// Serializes handling of HTTP replies read on the connect thread and hub pushes arriving
        /// on other threads.
        /// </summary>
        private readonly object _handleMessageSyncLock = new object();
        private readonly HttpClient _httpClient = new HttpClient();
        private readonly IDataStreamLogger _logger;
        private HubConnection _hubConnection;
        /// <summary>
        /// Counter used with Interlocked; any value above 0 means cancelled, and Connect resets it
        /// to 0.
        /// </summary>
        private long _isCancelled;
        /// <summary>
        /// Volatile because Status is read from other threads while connect and hub callbacks write
        /// it.
        /// </summary>
        private volatile DataStreamStatus _status;

        public TslTimingDataStream(IDataStreamConfig config, Event ev, ObjectData.Session session, RaceItem raceStart, bool isFensatixStream, Guid instanceId, ILorroRixModel mdl)
            : base(ev, session, raceStart, isFensatixStream, false, mdl, instanceId)
        {
            Config = config;

            // Same log place and name as the other streams: one folder per event, one file per run.
            var logsDir = string.IsNullOrEmpty(config?.LogPath) ? PathTools.GetApplicationLocalAppDataPath("DataStreamLogs")
                : config.LogPath.StartsWith(".") ? PathTools.GetApplicationLocalAppDataPath(config.LogPath) : config.LogPath;
            // The ddMMyyyyHHmmss stamp has one-second resolution, so two runs of the same session
            // started in the same second share a file name.
            _logger = new FileDataStreamLogger(Path.Combine(logsDir, LorroRixEvent.Name, LorroRixSession.Name + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".log"), typeof(TslTimingDataStream).FullName);
        }

        public event EventHandler<DataStreamStatusEventArgs> ConnectionStatusChanged;

        public IDataStreamConfig Config { get; set; }

        public IDataStreamLogger Logger => _logger;

        public DataStreamStatus Status => _status;

        public void CancelConnect()
        {
            // Connect tests the flag after its retry loop, and TryConnect tests it right after the
            // session read.
            Interlocked.Increment(ref _isCancelled);
        }

        /// <summary>
        /// Returns null on an invalid config or a cancel. Otherwise it retries TryConnect once a
        /// second (TimingRetryGetSession times) and raises the last error every 10 failures.
        /// </summary>
        public Task Connect(FifoDataStream fifos)
        {
            var conf = Config as TslTimingDataStreamConfig;
            if (conf == null || fifos == null || string.IsNullOrWhiteSpace(conf.TimingUrl))
            {
                // Null rather than a faulted task, so callers must test for null.
                return null;
            }

            // Cleared so HandleMessage and the retry loop work again after an earlier Disconnect.
            _stopping = false;
            Interlocked.Exchange(ref _isCancelled, 0);
            // Must come before any message is handled, since handling writes to the fifos and the
            // hold store it sets up.
            InitializeReplay(fifos);

            // Zero or negative means 1800 tries, about half an hour at one per second.
            int retryCount = conf.TimingRetryGetSession > 0 ? conf.TimingRetryGetSession : 1800;
            int counter = 0;
            string errMsg;
            while (!TryConnect(conf, out errMsg))
            {
                // The counter rises before the test, so retryCount 3 allows four TryConnect calls:
                // failures 1 to 3 sleep, the fourth breaks.
                if (++counter > retryCount || _stopping)
                {
                    break;
                }
                // Every tenth failure reports the current status (Starting, set by TryConnect)
                // with the last error.
                if (counter % 10 == 0)
                {
                    ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status, errMsg));
                }
                Thread.Sleep(1000);
            }

            // A cancel or exhausted tries leaves no hub, so Disconnect tears down and reports
            // Stopped.
            if (Interlocked.Read(ref _isCancelled) > 0 || _hubConnection == null)
            {
                Disconnect();
                return null;
            }

            _status = DataStreamStatus.Started;
            ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads the session first (nothing converts without it), then the rest of the state, then
        /// joins the hub. A cancel returns true so that Connect leaves its retry loop.
        /// </summary>
        public bool TryConnect(TslTimingDataStreamConfig conf, out string errMsg)
        {
            errMsg = null;
            _status = DataStreamStatus.Starting;
            ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status, "Connection in progress"));
            // Drops a hub left by an earlier attempt so only one connection delivers pushes.
            DisconnectHub();

            try
            {
                // An HTTP failure throws here and is caught below, making this attempt fail and
                // Connect retry.
                ReadAndHandle(conf, TslTimingMessageCodes.GetSessionData);
                if (Interlocked.Read(ref _isCancelled) > 0)
                {
                    return true;
                }
                // If dispatching the session reply left no session, the attempt fails and Connect
                // retries.
                if (_tslSession == null)
                {
                    errMsg = "Unable to get session information.";
                    return false;
                }

                foreach (string function in InitialData)
                {
                    ReadAndHandle(conf, function);
                }

                var hubConnection = new HubConnection(conf.TimingUrl);
                var hubProxy = hubConnection.CreateHubProxy(HubName);
                foreach (string msgType in PushedData)
                {
                    // The foreach variable is fresh per iteration, so each handler passes its own
                    // message type.
                    hubProxy.Subscribe(msgType).Received += args => HandleMessage(msgType, args.Count > 0 ? args[0]?.ToString(Formatting.None) : null);
                }
                // Wait blocks; a failed start throws an AggregateException, which GetBaseException
                // below unwraps.
                hubConnection.Start().Wait();
                // Attached only after a successful start, so a failed start raises no
                // lost-connection event.
                hubConnection.Closed += HubConnectionClosed;
                _hubConnection = hubConnection;

                // Builds {TimingUrl}/{function}?raceCode=R&connectionId=C; if this throws, the
                // next attempt's DisconnectHub drops the stored hub.
                Get(conf, TslTimingMessageCodes.RegisterConnectionId, "&connectionId=" + Uri.EscapeDataString(hubConnection.ConnectionId ?? string.Empty));
                return true;
            }
            catch (Exception ex)
            {
                errMsg = $"Tsl timing connection to {conf.TimingUrl} error : {ex.GetBaseException().Message}";
                _internalLogger.Error(errMsg);
                return false;
            }
        }

        public void Disconnect()
        {
            // Set first so pushes are dropped, the closed handler stays quiet and Connect's retry
            // loop breaks.
            _stopping = true;
            DisconnectHub();
            if (_fifos != null)
            {
                // Undoes the subscription made by InitializeReplay.
                _fifos.MapsChanged -= MapsChanged;
            }
            _logger.Flush();
            _status = DataStreamStatus.Stopped;
            ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status));
        }

        public void Dispose()
        {
            DisconnectHub();
            _httpClient.Dispose();
        }

        private void ReadAndHandle(TslTimingDataStreamConfig conf, string function)
        {
            HandleMessage(function, Get(conf, function, null));
        }

        private string Get(TslTimingDataStreamConfig conf, string function, string query)
        {
            // TrimEnd keeps one slash when TimingUrl ends in '/'; a race code "A B" is sent as
            // A%20B.
            string url = $"{conf.TimingUrl.TrimEnd('/')}/{function}?raceCode={Uri.EscapeDataString(conf.TimingRaceCode ?? string.Empty)}{query}";
            // Blocks until the reply; GetStringAsync throws on a non-success status.
            return _httpClient.GetStringAsync(url).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Hub events arrive on pool threads, so messages are handled one at a time.
        /// </summary>
        private void HandleMessage(string msgType, string json)
        {
            // Pushes arriving after Disconnect are dropped here.
            if (string.IsNullOrEmpty(json) || _stopping)
            {
                return;
            }
            lock (_handleMessageSyncLock)
            {
                // Taken inside the lock so logged times follow handling order.
                DateTime receivedTimeUtc = DateTime.UtcNow;
                _logger.LogDataStream(receivedTimeUtc, msgType, json);
                OnReceiveMessage(receivedTimeUtc, msgType, json);
            }
        }

        private void HubConnectionClosed()
        {
            if (_stopping)
            {
                return;
            }
            // Reached only on an unexpected close, as DisconnectHub detaches this handler before
            // Stop and Disconnect sets _stopping.
            _status = DataStreamStatus.Stopped;
            ConnectionStatusChanged?.Invoke(this, new DataStreamStatusEventArgs(_status, "Connection to the datastream lost.", false, true));
        }

        private void DisconnectHub()
        {
            // Takes and clears the field atomically, so concurrent calls stop a connection only
            // once.
            var hubConnection = Interlocked.Exchange(ref _hubConnection, null);
            if (hubConnection == null)
            {
                return;
            }
            try
            {
                // Detached before Stop so our own stop is not reported as a lost connection.
                hubConnection.Closed -= HubConnectionClosed;
                hubConnection.Stop();
                hubConnection.Dispose();
            }
            catch (Exception ex)
            {
                // Teardown errors are only logged, so Disconnect and later attempts carry on.
                _internalLogger.Warn("Tsl timing disconnect error : " + ex.Message);
            }
        }
    }
}
