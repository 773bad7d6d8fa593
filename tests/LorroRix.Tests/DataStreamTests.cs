using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.Service;
using LorroRix.DataStream.Impl;
using LorroRix.DataStream.Impl.AlKamelV2;
using LorroRix.DataStream.Impl.SwissTiming;
using LorroRix.DataStream.Impl.TslTiming;
using LorroRix.DataStream.Impl.TslTimingOfficial;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Serializer;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using Xunit;

namespace LorroRix.Tests;

/// <summary>
/// The data streams, fed with messages made here. Each stream hands its objects to a
/// FifoDataStream; its constructor also builds the car and driver queues, and a Driver holds a WPF
/// colour, so the fifos are built here without those two queues. Paths that create cars or
/// drivers (entries, competitors, classifications, and so laps, sectors and pits, which need a
/// known car) can't run on this machine.
/// </summary>
public class DataStreamTests
{
    private static readonly Event Ev = new() { Id = 1, Name = "Ev" };

    static DataStreamTests() => RcSerializer.Instance.EnableProtobufSerializer(NLog.LogManager.GetLogger("tests"));

    [Fact]
    public void AlKamelV2_replayed_log_gives_race_start_flag_and_race_control_message()
    {
        var replayer = new AlKamelV2Replayer(null, Ev, new Session { Id = 2 }, null, false, Model(), Guid.NewGuid());
        var fifos = Fifos();
        replayer.InitializeReplay(fifos);
        Assert.True(replayer.PrepareDataToReplay(Log(
            // A flag before the session info is dropped.
            "JSON:::{\"timing\":{\"session\":{\"flags\":{\"0\":{\"type\":\"RF\",\"time\":1714557000000}}}}}",
            "JSON:::{\"timing\":{\"session\":{\"info\":{\"sessionDbId\":5,\"name\":\"Race\",\"date\":1714557000000}}}}",
            "JSON:::{\"timing\":{\"session\":{\"status\":{\"currentFlag\":\"GF\",\"isSessionRunning\":true,\"sessionStartTime\":1714557600000}}}}",
            "JSON:::{\"timing\":{\"session\":{\"flags\":{\"1\":{\"type\":\"FCY\",\"time\":1714557660000,\"sector\":3}}}}}",
            "JSON:::{\"raceControl\":{\"messages\":{\"1714557670000\":{\"text\":\"CAR 7 PENALTY\"}}}}"), out _));
        Replay(replayer);

        var items = fifos.TakeRaceItems().ToList();
        Assert.Equal(2, items.Count);
        Assert.Equal((ItemType.RaceStart, 1714557600000L, 0d), (items[0].ItemType, items[0].PassingTime, items[0].RaceTime));
        Assert.Equal((ItemType.FullCourseYellow, 60000d, "3"), (items[1].ItemType, items[1].RaceTime, items[1].SectorId));
        var message = Assert.Single(fifos.TakeRaceMessages());
        Assert.Equal(("CAR 7 PENALTY", 70000d), (message.Message, message.RaceTime));
    }

    // The server drains each fifo in whole batches until maxTake is reached, even when a batch
    // carries the count past it; the rest waits for the next take.
    [Fact]
    public void Fifo_take_stops_once_whole_batches_reach_max_take()
    {
        var fifos = Fifos();
        for (int i = 0; i < 5; i++)
        {
            fifos.AddRaceMessage(Enumerable.Range(0, 30).Select(_ => new RaceMessage()).ToList());
        }
        Assert.Equal(120, fifos.TakeRaceMessages(100).Count());
        Assert.Equal(30, fifos.TakeRaceMessages(100).Count());
    }

    [Fact]
    public void SwissTiming_replay_orders_changes_and_converts_flags_and_messages()
    {
        const string entryList = "<FILE><SESS><StartTime>01.05.2024 10:00:00.000</StartTime></SESS></FILE>";
        const string changes = "<FILE>"
            + "<PASS><BB>7</BB><DT>01.05.2024 09:59:00.000</DT></PASS>"
            + "<MSGE><ID>00000000-0000-0000-0000-000000000002</ID><DT>01.05.2024 10:01:00.000</DT><ME>TRACK CLEAR</ME></MSGE>"
            + "<FLAG><ID>00000000-0000-0000-0000-000000000001</ID><DT>01.05.2024 09:59:00.000</DT><FL>FCY</FL><LV>Track</LV></FLAG>"
            + "</FILE>";
        var replayer = new SwissTimingReplayer(null, Ev, new Session { Id = 2 }, null, false, Model(), Guid.NewGuid());
        var fifos = Fifos();
        replayer.InitializeReplay(fifos);
        var ser = RcSerializer.Instance;
        Assert.True(replayer.PrepareDataToReplay(ser.ObjectToByteArrayCompressed(Tuple.Create(ser.ObjectToByteArrayCompressed(entryList), ser.ObjectToByteArrayCompressed(changes))), out _));

        // The passing before the start is dropped; the early flag moves to 50 ms after the start.
        var start = new DateTime(2024, 5, 1, 10, 0, 0);
        Assert.Equal(new[] { ("ENTRY_LIST_V_", start), ("Changes", start.AddMilliseconds(50)), ("Changes", start.AddMinutes(1)) },
            replayer.RawMessagesToReplay.Select(x => (x.MessageCode, x.MessageDateTime)));
        foreach (var msg in replayer.RawMessagesToReplay.Where(x => x.MessageCode == "Changes"))
        {
            replayer.OnReceiveMessage(msg.MessageDateTime, msg.MessageCode, msg.Message);
        }

        var flag = Assert.Single(fifos.TakeRaceItems());
        Assert.Equal((ItemType.FullCourseYellow, "FCY Track", "00000000-0000-0000-0000-000000000001"), (flag.ItemType, flag.Name, flag.ExternalId));
        var message = Assert.Single(fifos.TakeRaceMessages());
        Assert.Equal(("TRACK CLEAR", "00000000-0000-0000-0000-000000000002"), (message.Message, message.ExternalId));
    }

    [Fact]
    public void TslTiming_replayed_session_and_broadcast_give_race_start_and_message()
    {
        var replayer = new TslTimingReplayer(Ev, new Session { Id = 2 }, null, false, false, Model(), Guid.NewGuid());
        var fifos = Fifos();
        replayer.InitializeReplay(fifos);
        Assert.True(replayer.PrepareDataToReplay(Log(
            "getSessionData;{\"ID\":9,\"Name\":\"Race\",\"State\":\"Green\",\"ActualStart\":1714557600000000,\"UTCOffset\":0,\"TrackSectors\":[]}",
            "controlBroadcast;{\"Message\":\"SAFETY CAR IN\"}"), out _));
        Replay(replayer);

        var start = Assert.Single(fifos.TakeRaceItems());
        Assert.Equal((ItemType.RaceStart, 1714557600000L, 0d), (start.ItemType, start.PassingTime, start.RaceTime));
        Assert.Equal("SAFETY CAR IN", Assert.Single(fifos.TakeRaceMessages()).Message);
    }

    [Fact]
    public void TslTimingOfficial_replayed_session_binds_the_session_and_gives_race_control_message()
    {
        var session = new Session { Id = 2 };
        var replayer = new TslTimingOfficialReplayer(null, Ev, session, null, false, Model(), Guid.NewGuid());
        var fifos = Fifos();
        replayer.InitializeReplay(fifos);
        Assert.True(replayer.PrepareDataToReplay(Log(
            "\u000fDATA ActiveEvent {\"ID\":1,\"UTCOffset\":0}\r",
            "\u000fDATA ActiveSession {\"ID\":42,\"Name\":\"Race\",\"ActualStart\":1714557600000000}\r",
            "\u000fDATA RCMsg {\"Message\":\"CAR 7 WARNED\"}\r"), out _));
        Replay(replayer);

        Assert.Equal("42", session.ExternalId);
        var message = Assert.Single(fifos.TakeRaceMessages());
        Assert.Equal(("CAR 7 WARNED", 2L), (message.Message, message.SessionId));
    }

    /// <summary>
    /// A seek between two time slots lands on the earlier one, where playback resumes, and
    /// returns the messages of the slots before it, also when the landing slot holds several.
    /// </summary>
    [Fact]
    public void Seeking_a_replay_with_timing_server_returns_the_slots_before_the_landing_one()
    {
        static byte[] At(params (int Second, string Message)[] lines) => RcSerializer.Instance.ObjectToByteArrayCompressed(string.Concat(
            lines.Select(l => new DateTime(2024, 5, 1, 10, 0, l.Second).ToString("yyyy-MM-dd HH:mm:ss.ffff") + ";" + l.Message + "\r\n")));
        static IEnumerable<RawReplayerMessage> Seek(IReplayerWithTimingServer replayer)
        {
            var keys = replayer.RawMessagesToReplay.Keys.ToList();
            return replayer.SetCursorAtRacetime((keys[1] + keys[2]) / 2d, null);
        }

        var alKamel = new ReplayerFactory().CreateReplayerWithServer(EDataStream.AlKamelV2, null, Ev, new Session { Id = 2 }, null, Guid.NewGuid(), Model());
        const string status = "{\"timing\":{\"session\":{\"status\":{\"isSessionRunning\":true,\"sessionStartTime\":1714557600000}}}}";
        Assert.True(alKamel.PrepareDataToReplay(At((1, "JSON:::" + status),
            (2, "JSON:::{\"raceControl\":{\"messages\":{\"1\":{\"text\":\"A\"}}}}"),
            (2, "JSON:::{\"raceControl\":{\"messages\":{\"2\":{\"text\":\"B\"}}}}"),
            (3, "JSON:::{\"raceControl\":{\"messages\":{\"3\":{\"text\":\"C\"}}}}")), out string err), err);
        Assert.Equal([status], Seek(alKamel).Select(m => (string)m.Message));

        var tsl = new ReplayerFactory().CreateReplayerWithServer(EDataStream.Tsl_Timing_Official, null, Ev, new Session { Id = 2 }, null, Guid.NewGuid(), Model());
        Assert.True(tsl.PrepareDataToReplay(At((1, "\u000fDATA ActiveEvent {\"ID\":1,\"UTCOffset\":0}"),
            (2, "\u000fDATA ActiveSession {\"ID\":42,\"Name\":\"Race\",\"State\":\"Running\",\"ActualStart\":1714557600000000}"),
            (3, "\u000fLIVEBEGINSECTION Begin {}"),
            (4, "\u000fDATA RCMsg {\"Message\":\"A\"}"),
            (4, "\u000fDATA RCMsg {\"Message\":\"B\"}"),
            (5, "\u000fDATA RCMsg {\"Message\":\"C\"}")), out err), err);
        Assert.Equal(["ActiveSession"], Seek(tsl).Select(m => ((TslMessage)m.Message).MsgIdentifier));
    }

    [Fact]
    public void SwissTiming_flag_text_maps_to_the_longest_key_it_holds()
    {
        var tables = new SwissTimingMappingTables();
        Assert.Equal([ItemType.CheckeredFlag, ItemType.FullCourseYellow], new[] { "CHEQUERED FLAG", "FULL YELLOW FLAG" }.Select(tables.GetRaceItem));
    }

    /// <summary>
    /// A recorded AlKamelV2 log served by the replayer through the TCP timing server (on this
    /// machine, the port from the config) to the live stream, which logs in, joins and reads the
    /// flags the log held before the start.
    /// </summary>
    [Fact]
    public async Task AlKamelV2_replay_through_tcp_timing_server_reaches_the_live_stream()
    {
        int port = TestPorts.Free();
        var config = new AlKamelV2Config { ServerHostName = "127.0.0.1", ServerPortNumber = port, DisableSSL = true, LogPath = Path.Combine(Path.GetTempPath(), "lorrorix-tests") };
        var session = new Session { Id = 2, Name = "Race" };
        var replayer = new ReplayerFactory().CreateReplayerWithServer(EDataStream.AlKamelV2, config, Ev, session, null, Guid.NewGuid(), Model());
        Assert.True(replayer.PrepareDataToReplay(Log(
            "JOIN:+:timing.session.info:",
            "JOIN:+:timing.session.flags:",
            "JSON:::{\"timing\":{\"session\":{\"info\":{\"sessionDbId\":5,\"name\":\"Race\",\"date\":1714557000000}}}}",
            "JSON:::{\"timing\":{\"session\":{\"flags\":{\"1\":{\"type\":\"SC\",\"time\":1714557060000}}}}}",
            "JSON:::{\"timing\":{\"session\":{\"status\":{\"currentFlag\":\"GF\",\"isSessionRunning\":true,\"sessionStartTime\":1714557000000}}}}"), out string err), err);
        var client = new TimingClient(replayer);
        client.Server = new ReplayerFactory().CreateTimingServer(EDataStream.AlKamelV2, client, config, NLog.LogManager.GetLogger("tests"));
        var serverTask = client.Server.Start(config);
        client.TimingServerReady.WaitOne(5000);

        var stream = (IDataStream)new DataStreamFactory().CreateDataStream(config, Ev, session, null, Guid.NewGuid(), Model());
        var fifos = Fifos();
        try
        {
            Assert.NotNull(stream.Connect(fifos));
            var items = new List<RaceItem>();
            for (int i = 0; i < 100 && items.Count == 0; i++)
            {
                await Task.Delay(50);
                items.AddRange(fifos.TakeRaceItems() ?? []);
            }
            var flag = Assert.Single(items);
            Assert.Equal((ItemType.SafetyCar, 60000d), (flag.ItemType, flag.RaceTime));
        }
        finally
        {
            stream.Disconnect();
            client.Server.Stop();
        }
        await serverTask;
    }

    /// <summary>
    /// The client sends a session with the length of its type (the one the edit view asks for)
    /// and clears the other. The client service begins behind the licence: a model with only its
    /// message sender.
    /// </summary>
    [Fact]
    public void AskSetSession_sends_the_length_of_the_session_type()
    {
        var model = (LorroRixClientModel)RuntimeHelpers.GetUninitializedObject(typeof(LorroRixClientModel));
        var sent = new List<object>();
        var sender = WebApiTests.Fake<IServiceRpcClient>((name, args) => { sent.Add(args[0]); return true; });
        typeof(LorroRixClientModel).GetField("_srvWcfClient", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(model, sender);
        var service = (ServiceEventSession)RuntimeHelpers.GetUninitializedObject(typeof(ServiceEventSession));
        typeof(Atom.Mvp.Service<LorroRixClientModel>).GetField("mdl", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(service, model);

        service.AskSetSession(new Session { DurationType = DurationType.Duration, SessionDuration = 360, SessionDistance = 50 });
        service.AskSetSession(new Session { DurationType = DurationType.Distance, SessionDuration = 360, SessionDistance = 50 });

        Assert.Equal([(360, 0), (0, 50)], sent.Cast<WcfMsgSetSession>().Select(m => (m.Arg.Session.SessionDuration, m.Arg.Session.SessionDistance)));
    }

    /// <summary>
    /// A TSL feed that answers its HTTP requests but has no SignalR hub: with one retry the stream
    /// gives up with one stop, and never reports the connection lost (which restarts it at once).
    /// </summary>
    [Fact]
    public void TslTiming_hub_that_cannot_start_ends_in_one_failure_not_a_lost_connection()
    {
        int port = TestPorts.Free();
        using var feed = new HttpListener();
        feed.Prefixes.Add($"http://127.0.0.1:{port}/");
        feed.Start();
        _ = Task.Run(async () =>
        {
            while (feed.IsListening)
            {
                var ctx = await feed.GetContextAsync();
                string path = ctx.Request.Url!.AbsolutePath;
                ctx.Response.StatusCode = path.Contains("/signalr/") ? 404 : 200;
                await ctx.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(path.EndsWith("/getSessionData") ? "{\"ID\":9,\"Name\":\"Race\",\"UTCOffset\":0,\"TrackSectors\":[]}" : ""));
                ctx.Response.Close();
            }
        });
        var config = new TslTimingDataStreamConfig { TimingUrl = $"http://127.0.0.1:{port}", TimingRetryGetSession = 1, LogPath = Path.Combine(Path.GetTempPath(), "lorrorix-tests") };
        var stream = (IDataStream)new DataStreamFactory().CreateDataStream(config, Ev, new Session { Id = 2, Name = "Race" }, null, Guid.NewGuid(), Model());
        var reports = new List<DataStreamStatusEventArgs>();
        stream.ConnectionStatusChanged += (_, e) => { lock (reports) reports.Add(e); };

        Assert.Null(stream.Connect(Fifos()));
        Thread.Sleep(200);

        lock (reports)
        {
            Assert.DoesNotContain(reports, e => e.ConnectionLost);
            Assert.Single(reports, e => e.Status == DataStreamStatus.Stopped);
        }
    }

    /// <summary>
    /// An AlKamelV2, TslTimingOfficial or SwissTiming server that never answers: once its one retry is spent, the stream gives up
    /// stopped rather than starting on no connection.
    /// </summary>
    [Fact]
    public void Server_that_never_answers_ends_stopped_not_started()
    {
        var config = new AlKamelV2Config { ServerHostName = "127.0.0.1", ServerPortNumber = TestPorts.Free(), DisableSSL = true, TimingRetryGetSession = 1, LogPath = Path.Combine(Path.GetTempPath(), "lorrorix-tests") };
        var stream = (IDataStream)new DataStreamFactory().CreateDataStream(config, Ev, new Session { Id = 2, Name = "Race" }, null, Guid.NewGuid(), Model());

        Assert.Null(stream.Connect(Fifos()));
        Assert.Equal(DataStreamStatus.Stopped, stream.Status);

        var tslConfig = new TslTimingOfficialConfig { ServerHostName = "127.0.0.1", ServerPortNumber = TestPorts.Free(), TimingRetryGetSession = 1, LogPath = config.LogPath };
        var tslStream = (IDataStream)new DataStreamFactory().CreateDataStream(tslConfig, Ev, new Session { Id = 2, Name = "Race" }, null, Guid.NewGuid(), Model());
        Assert.Null(tslStream.Connect(Fifos()));
        Assert.NotEqual(DataStreamStatus.Started, tslStream.Status);

        var swissConfig = new SwissTimingConfig { FtpServerHostName = "127.0.0.1", FtpServerPortNumber = TestPorts.Free(), FtpUserName = "user", LocalReadFilesDirectory = Path.Combine(config.LogPath, "swiss"), TimingRetryGetSession = 1, LogPath = config.LogPath };
        var swissStream = (IDataStream)new DataStreamFactory().CreateDataStream(swissConfig, Ev, new Session { Id = 2, Name = "Race" }, null, Guid.NewGuid(), Model());
        Assert.Null(swissStream.Connect(Fifos()));
        Assert.Equal(DataStreamStatus.Stopped, swissStream.Status);
    }

    /// <summary>
    /// A server that sends its opening batches and then closes its side of the connection: the
    /// read loop's zero-byte read is reported as a lost connection, not read again and again. A
    /// CancelConnect made before the Connect does not abort it.
    /// </summary>
    [Fact]
    public async Task Server_that_closes_the_connection_is_reported_lost()
    {
        string logPath = Path.Combine(Path.GetTempPath(), "lorrorix-tests");
        var alKamel = new AlKamelV2Config { ServerHostName = "127.0.0.1", DisableSSL = true, TimingRetryGetSession = 1, LogPath = logPath };
        var tsl = new TslTimingOfficialConfig { ServerHostName = "127.0.0.1", ApiKey = "key", SharedSecretKey = "c2VjcmV0", TimingRetryGetSession = 1, LogPath = logPath };
        foreach (var (config, batches) in new (IDataStreamConfig, string[])[]
        {
            (alKamel, ["ACK:::{}\r\n"]),
            (tsl, ["\u000fDATA Hello {}\r", "\u000fDATA ActiveEvent {\"ID\":1,\"UTCOffset\":0}\r\u000fDATA ActiveSession {\"ID\":42,\"Name\":\"Race\",\"ActualStart\":1714557600000000}\r"]),
        })
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            alKamel.ServerPortNumber = tsl.ServerPortNumber = port;
            var server = Task.Run(async () =>
            {
                using var socket = await listener.AcceptSocketAsync();
                foreach (string batch in batches)
                {
                    socket.Send(Encoding.UTF8.GetBytes(batch));
                    await Task.Delay(300);
                }
                // Closes only the sending side, so the client reads the end of the stream; what it
                // still sends is drained.
                socket.Shutdown(SocketShutdown.Send);
                while (socket.Receive(new byte[1024]) > 0)
                {
                }
            });
            var stream = (IDataStream)new DataStreamFactory().CreateDataStream(config, Ev, new Session { Id = 2, Name = "Race" }, null, Guid.NewGuid(), Model());
            if (config == alKamel)
            {
                // An AlKamelV2 session info adds the safety car, a Car (which holds a WPF colour), so
                // the session is given beforehand and the server only answers the login.
                var sessionInfo = typeof(AlKamelV2Base).GetField("_sessionInfo", BindingFlags.Instance | BindingFlags.NonPublic)!;
                sessionInfo.SetValue(stream, Activator.CreateInstance(sessionInfo.FieldType));
            }
            var lost = new ManualResetEventSlim();
            stream.ConnectionStatusChanged += (_, e) => { if (e.ConnectionLost) lost.Set(); };
            // A cancel of an earlier Connect does not abort this one.
            stream.CancelConnect();
            try
            {
                Assert.NotNull(stream.Connect(Fifos()));
                Assert.True(lost.Wait(3000), config.GetType().Name);
            }
            finally
            {
                stream.Disconnect();
                listener.Stop();
            }
            await server.WaitAsync(TimeSpan.FromSeconds(5));
        }
    }

    private static void Replay(IReplayer replayer)
    {
        foreach (var msg in replayer.RawMessagesToReplay)
        {
            replayer.OnReceiveMessage(msg.MessageDateTime, msg.MessageCode, msg.Message);
        }
    }

    /// <summary>A data stream log (compressed, as recorded): one timestamped line per message.</summary>
    private static byte[] Log(params string[] messages)
    {
        var time = new DateTime(2024, 5, 1, 10, 0, 0);
        var text = new StringBuilder();
        foreach (string msg in messages)
        {
            time = time.AddSeconds(1);
            text.Append(time.ToString("yyyy-MM-dd HH:mm:ss.ffff")).Append(';').Append(msg).Append("\r\n");
        }
        return RcSerializer.Instance.ObjectToByteArrayCompressed(text.ToString());
    }

    /// <summary>FifoDataStream without its car and driver queues (see the class comment).</summary>
    private static FifoDataStream Fifos()
    {
        var fifos = (FifoDataStream)RuntimeHelpers.GetUninitializedObject(typeof(FifoDataStream));
        void Set<T>(string name, T value) => typeof(FifoDataStream).GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(fifos, value);
        Set("RaceItems", new System.Collections.Concurrent.BlockingCollection<IEnumerable<RaceItem>>());
        Set("RaceMessages", new System.Collections.Concurrent.BlockingCollection<IEnumerable<RaceMessage>>());
        Set("MapCars", new System.Collections.Concurrent.ConcurrentDictionary<string, Car>());
        Set("MapDrivers", new System.Collections.Concurrent.ConcurrentDictionary<string, long>());
        Set("AutoSessionObject", new AutoSessionObject());
        return fifos;
    }

    /// <summary>Server model whose services answer nothing (no configuration, no stored data).</summary>
    private static ILorroRixModel Model() => DispatchProxy.Create<ILorroRixModel, EmptyService>();

    public class EmptyService : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args)
        {
            var type = method.ReturnType;
            if (type.IsInterface)
            {
                return Create(type, typeof(EmptyService));
            }
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>Relays the requests of the timing server's clients to the replayer, as the server model does.</summary>
    private sealed class TimingClient(IReplayerWithTimingServer replayer) : ITimingClient
    {
        public ITimingServer Server { get; set; }

        public AutoResetEvent TimingServerReady { get; } = new(false);

        public void ReceiveClientRequest(Guid clientId, string message)
        {
            foreach (var msg in replayer.HandleClientRequest(clientId, message) ?? [])
            {
                Server.SendMessage(clientId, msg);
            }
        }

        public void WelcomeClient(Guid clientId)
        {
        }
    }
}
