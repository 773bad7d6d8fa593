using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using Atom.Mvp;
using Atom.Network.Communication.Rpc;
using Atom.Network.Grpc.Client;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Grpc.Core;
using Grpc.Net.Client;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.DataManager;
using LorroRix.Client.ModelMetier.ServerResultTask;
using LorroRix.DatabaseSqlite;
using LorroRix.DatabaseSqlite.Model;
using LorroRix.DatabaseSqlite.Repositories;
using LorroRix.Grpc.IService;
using LorroRix.Initialization;
using LorroRix.ModelMetier.ClientRequestTask;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.ModelMetier;
using LorroRix.ModelMetier.Service.Grpc;
using LorroRix.StaticData;
using ProtoBuf.Grpc;
using SQLite;
using System.Threading.Channels;
using Xunit;

namespace LorroRix.Tests;

/// <summary>
/// The in-process server as the client starts it in LocalHost mode (ServiceInitalizeServer):
/// InitializationIoc registers the model and its services. The model sits behind the licence
/// check, which no test passes: its creation and a client's login through the gRPC host are refused.
/// </summary>
public class ServerModelTests
{
    private static T Set<T>(T obj, Type owner, string field, object value) { owner.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(obj, value); return obj; }
    private static T Blank<T>() => (T)RuntimeHelpers.GetUninitializedObject(typeof(T));

    [Fact]
    public async Task InProcessServer_RegisteredByInitializationIoc_IsRefusedByTheLicenceCheck()
    {
        var mvp = MvpKernel.GetInstance();
        string label = ServerLabel.GetInstance().Model;
        InitializationIoc.InitIocComponent(mvp.Kernel, label);
        InitializationIoc.InitIocSevices(mvp.Kernel, false);

        // Everything LorroRixModel.Init resolves is registered.
        foreach (var t in typeof(LorroRixModel).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)
                     .Select(f => f.FieldType).Where(t => t.Name.StartsWith("IService")))
            Assert.True(mvp.Kernel.HasComponent(t), t.Name);

        var refused = Assert.ThrowsAny<Exception>(() => mvp.Kernel.Resolve<LorroRixModel>(label));
        Assert.Contains("No valid licence", refused.ToString());

        // The gRPC host built as ServiceHostGrpcServer.StartRpcServer builds it, on the registered components.
        int port = TestPorts.Free();
        var serverContainer = new WindsorContainer();
        mvp.Container.AddChildContainer(serverContainer);
        var host = new GrpcAspNetHostBuilder(new RpcServerConfiguration { ConnectMode = RpcConnectMode.Grpc, UriServer = "127.0.0.1", Port = port },
            new WindsorServiceProviderFactoryCustom(serverContainer), null);
        host.RunAsync<GrpcServerStartup>(NLog.LogManager.GetCurrentClassLogger());
        using var channels = new GrpcClientChannelManager();
        channels.CreateNewChannelForAddress<IAuthentificationService>(new Uri($"http://127.0.0.1:{port}"), new GrpcChannelOptions());
        var login = new GrpcClientFactory(channels).GetGrpcClientForService<IAuthentificationService>();
        // The built-in guest account, as the client signs in.
        var user = new ClientCredentials { IdClient = Guid.NewGuid(), UserLogin = string.Empty, UserPassword = string.Empty, VersionClient = "99.0.0.0" };
        try
        {
            RpcException loginError = null;
            for (int i = 0; i < 100 && (loginError == null || loginError.StatusCode == StatusCode.Unavailable); i++)
            {
                try { await login.LoginAsync(user, new CallContext()); break; }
                catch (RpcException e) { loginError = e; if (e.StatusCode == StatusCode.Unavailable) await Task.Delay(100); }
            }
            Assert.NotNull(loginError);
            Assert.Contains("No valid licence", loginError.Status.Detail);
        }
        finally
        {
            host.StopAsync();
            mvp.Container.RemoveChildContainer(serverContainer);
        }
    }

    [Fact]
    public void Credentials_OnlyTheBuiltInGuestAccountIsAccepted()
    {
        var authent = new AuthentificationService();

        Assert.True(authent.CheckClientCredentials(new ClientCredentials { UserLogin = string.Empty, UserPassword = string.Empty }));
        Assert.False(authent.CheckClientCredentials(new ClientCredentials { UserLogin = "pilot", UserPassword = "pwd" }));
    }

    [Fact]
    public async Task ServerMessageHandler_SendsAToSenderResultOnlyToItsSender_EventsFromADbFileToo_AndAnAllResultToEveryClient()
    {
        var broadcaster = new BroadcasterService(new AuthentificationService()) { UseRawMessages = false };
        var handler = new ServerMessageHandler(broadcaster);
        Channel<IMessage> Subscribe(Guid id)
        {
            var ch = Channel.CreateUnbounded<IMessage>();
            broadcaster.SubscribeClient(new BroadcastClientInfo<IMessage>(new ClientInfo(null, "1", id, "client", "pilot", DateTime.Now, "pilot", "host", ClientInfoCategory.Client), ch.Writer));
            return ch;
        }
        var (idA, idB) = (Guid.NewGuid(), Guid.NewGuid());
        var (a, b) = (Subscribe(idA), Subscribe(idB));

        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        handler.WorkCommandFinished(new WcfMsgGetAllEvents { Client = new ClientCredentials { IdClient = idA } }, null);
        Assert.IsType<WcfMsgGetAllEvents>(await a.Reader.ReadAsync(cts.Token));
        handler.WorkCommandFinished(new WcfMsgLoadEventsFromDbFile(new WcfMsgLoadEventsFromDbFile.Arguments("events.db", Guid.Empty)) { Client = new ClientCredentials { IdClient = idA } }, null);
        Assert.IsType<WcfMsgLoadEventsFromDbFile>(await a.Reader.ReadAsync(cts.Token));
        handler.WorkCommandFinished(new WcfMsgDatabaseChanging(new WcfMsgDatabaseChanging.Arguments("other.db", Guid.Empty)) { Client = new ClientCredentials { IdClient = idA } }, null);
        Assert.IsType<WcfMsgDatabaseChanging>(await a.Reader.ReadAsync(cts.Token));
        Assert.IsType<WcfMsgDatabaseChanging>(await b.Reader.ReadAsync(cts.Token));
        await Task.Delay(200);
        Assert.False(b.Reader.TryRead(out _));
        broadcaster.Dispose();
    }

    /// <summary>
    /// Saving a data stream configuration, from the client's service through the server's task and
    /// SQLite and the server's broadcast back to the client's task and store, which the start of the
    /// data stream reads. Left out: the gRPC hop (its login is refused by the licence) and the two
    /// RmMessageHelper look-ups of the tasks (each loads every message type, the drivers' WPF colour
    /// among them); the tasks are run as the two message handlers run them. Both models and services
    /// sit behind the licence check: objects whose constructors did not run.
    /// </summary>
    [Fact]
    public async Task DataStreamConfig_SavedByTheClient_IsStoredByTheServer_AndBecomesTheSessionConfig()
    {
        var kernel = MvpKernel.GetInstance().Kernel;
        string dir = Directory.CreateTempSubdirectory("lorrorix-ds").FullName;
        using var db = new SQLiteConnection(Path.Combine(dir, "timing.db"));
        db.CreateTable<DataStreamConfigDB>();

        // Server: the data stream service on the SQLite repository, as DbManagerSqlite builds it. The
        // task resolves the model by type: this one is the default over the refused one of the test above.
        var dbManager = Set(new DbManagerSqlite(), typeof(DbManagerSqlite), "_dataStreamConfigRepo", new DataStreamConfigRepo(db));
        var serverStreams = Set(Blank<LorroRix.ModelMetier.Service.ServiceDataStream>(), typeof(LorroRix.ModelMetier.Service.ServiceDataStreamBase), "_db", dbManager);
        var server = Set(Blank<LorroRixModel>(), typeof(LorroRixModel), "_srvdataStream", serverStreams);
        server.Logger = NLog.LogManager.CreateNullLogger();
        kernel.Register(Component.For<LorroRixModel>().Instance(server).Named(Guid.NewGuid().ToString()).IsDefault());

        // Client: the model's data stream service and store. The selected session is another one: for
        // the selected session the service also deserializes the config, which loads every type of
        // LorroRix.ObjectData, the drivers' WPF colour among them. The kernel is shared: the task resolves the one client
        // model the tests register.
        var client = ClientModelTests.Model();
        IMessage sent = null;
        var rpc = WebApiTests.Fake<IServiceRpcClient>((name, args) => (sent = (IMessage)args[0]) != null);
        var context = WebApiTests.Fake<IServiceContextSelector>((name, _) => 6L);
        var clientStreams = Set(Blank<LorroRix.Client.ModelMetier.Service.ServiceDataStream>(), typeof(Service<LorroRixClientModel>), "mdl", client);
        foreach (var (field, value) in new (string, object)[] { ("_dataStreamConfigMgr", new DataStreamConfigManager()),
                     ("_srvDataStream", clientStreams), ("_srvWcfClient", rpc), ("_srvContextSelector", context) })
            Set(client, typeof(LorroRixClientModel), field, value);

        var config = new DataStreamConfig { SessionId = 5, EDataStreamType = (int)EDataStream.SwissTiming, Config = "{\"ServerHostName\":\"timing\"}" };
        clientStreams.AskSetDataStreamConfig(config);

        var broadcaster = new BroadcasterService(new AuthentificationService()) { UseRawMessages = false };
        var toClient = Channel.CreateUnbounded<IMessage>();
        var id = Guid.NewGuid();
        broadcaster.SubscribeClient(new BroadcastClientInfo<IMessage>(new ClientInfo(null, "1", id, "client", "pilot", DateTime.Now, "pilot", "host", ClientInfoCategory.Client), toClient.Writer));
        sent.Client = new ClientCredentials { IdClient = id };
        var serverTask = new CrtSetDataStreamConfig((WcfMsgSetDataStreamConfig)sent);
        serverTask.TaskFinished += new ServerMessageHandler(broadcaster).WorkCommandFinished;
        serverTask.ExecuteAsync(null);
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var reply = await toClient.Reader.ReadAsync(cts.Token);

        new SrtSetDataStreamConfig((WcfMsgSetDataStreamConfig)reply).ExecuteTask();

        Assert.Equal(config.Config, db.Find<DataStreamConfigDB>(5L)?.Config);
        Assert.Equal(config.Config, client.SrvDataStream.GetDataStreamConfig(5)?.Config);
        broadcaster.Dispose();
        db.Close();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// A replay started (and left paused) on a timing server that keeps running; the service is then
    /// disposed, as the container disposes it at shutdown. The model and service sit behind the
    /// licence check: objects whose constructors did not run.
    /// </summary>
    [Fact]
    public void ReplayerWithTimingServer_DisposedWhileReplaying_ReleasesAndTheReplayEnds()
    {
        var service = Blank<LorroRix.ModelMetier.Service.ServiceReplayerLogsWithTimingServer>();
        var replayer = WebApiTests.Fake<LorroRix.IService.DataStream.IReplayerWithTimingServer>((name, _) => name switch
        {
            "get_RawMessagesToReplay" => new Dictionary<long, List<LorroRix.IService.DataStream.RawReplayerMessage>>(),
            "get_Cursor" => 0,
            "get_IsMovingCursor" => false,
            "PrepareDataToReplay" => true,
            _ => null,
        });
        var server = WebApiTests.Fake<LorroRix.IService.DataStream.ITimingServer>((name, _) =>
        {
            service.TimingServerReady.Set();
            return new TaskCompletionSource<string>().Task;
        });
        var factory = WebApiTests.Fake<LorroRix.IService.DataStream.IReplayerFactory>((name, _) => name == "CreateTimingServer" ? server : replayer);
        var sessions = WebApiTests.Fake<LorroRix.IService.IServiceEventSession>((name, _) => name == "GetSession" ? new Session() : new Event());
        var raceItems = WebApiTests.Fake<LorroRix.IDatabase.Repositories.IRaceItemRepo>((_, _) => null);
        var model = Set(Blank<LorroRixModel>(), typeof(LorroRixModel), "_srvEventSession", sessions);
        Set(model, typeof(LorroRixModel), "_srvdataStream", WebApiTests.Fake<LorroRix.IService.IServiceDataStream>((_, _) => null));
        Set(service, typeof(Service<LorroRixModel>), "mdl", model);
        Set(service, service.GetType(), "_db", WebApiTests.Fake<LorroRix.IDatabase.IDbManager>((_, _) => raceItems));
        Set(service, service.GetType(), "_replayerFactory", factory);
        Set(service, service.GetType(), "_syncLock", new object());

        Assert.Equal(ReplayerLogsStatus.Started, service.StartServer([1], (int)EDataStream.SwissTiming, 5, Guid.NewGuid(), out _));
        var replay = (Task)service.GetType().GetField("_replayLogsTask", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(service)!;
        service.Dispose();

        Assert.True(replay.Wait(TimeSpan.FromSeconds(5)));
    }
}
