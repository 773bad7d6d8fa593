/*
 * Starts real servers on free local ports to test the rate limit of a Web API endpoint and a gRPC
 * login, then drives a synchronous request through the server and client message handlers without
 * a network. PingController allows two requests per 60-second window. PilotAuthentService accepts
 * only pilot/secret; PilotLoginService exposes that check over gRPC through PilotGrpcStartup, and
 * PilotClientAuthentication calls it from the client side. The last test registers the reply's
 * type chain in the default protobuf model and plugs an EventManager into the shared client model
 * by reflection. It then checks the reply both when the caller waits first and when the reply is
 * handled first.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Channels;
using Atom.Mvp;
using Atom.Mvp.WebApi;
using Atom.Mvp.WebApi.RateLimits;
using Atom.Network.Communication.Rpc;
using Atom.Network.Grpc.Client;
using Atom.Network.Grpc.Server;
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Grpc.Core;
using Grpc.Net.Client;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.DataManager;
using LorroRix.Client.ModelMetier.ServerResultTask;
using LorroRix.Client.ModelMetier.Service.Grpc;
using LorroRix.Grpc.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using ProtoBuf.Grpc;
using ProtoBuf.Meta;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace LorroRix.Tests;

[ApiController]
public class PingController : ControllerBase
{
    /// <summary>
    /// With a 60-second window and at most 2 requests, the test's three quick calls yield 200, 200
    /// and then 429.
    /// </summary>
    [HttpGet("ping"), RateLimitsFixedWindow(MaxRequests = 2, TimeWindow = 60)]
    public string Ping() => "pong";
}

/// <summary>Server side credential rules: one known login.</summary>
public class PilotAuthentService : AuthentServiceBase
{
    protected override string GetUserNameFromWindowsAuthentication(string hash) => hash;
    /// <summary>
    /// Only login "pilot" with password "secret" passes. Every version check passes and no client
    /// is restricted.
    /// </summary>
    protected override bool ClientIsAllowToConnnect(string login, string password) => login == "pilot" && password == "secret";
    protected override bool ClientIsGoodVersion(string numVersion, out string errMsg) { errMsg = null; return true; }
    protected override bool ClientIsRestricted(string login, string userName, string hostName, ClientInfoCategory category, out string errMsg) { errMsg = null; return false; }
}

/// <summary>The login service as the server model implements it.</summary>
public class PilotLoginService(IAuthentService authentService) : IAuthentificationService
{
    [AllowAnonymous]
    public Task<AuthenticationResult> LoginAsync(ClientCredentials user, CallContext context = default)
    {
        var res = authentService.Authenticate(user, out string tokenId, true, "TokenAuthenticationHandler");
        // On success the result carries the token id and no error message; on failure it carries
        // the error message from Authenticate and no token.
        return Task.FromResult(res.IsSuccess ? new AuthenticationResult(null, user, tokenId) : new AuthenticationResult(res.ErrorMsg, user));
    }

    /// <summary>
    /// Removes the token registered for the client's IdClient and wraps the returned bool in a
    /// completed task.
    /// </summary>
    public Task DisconnectAsync(ClientCredentials user, CallContext context = default) => Task.FromResult(authentService.RemoveTokenByClientId(user.IdClient));
}

public class PilotGrpcStartup : GrpcServerStartupBase
{
    public PilotGrpcStartup() : base(true, true) { }
    protected override void MapRpcServices(IEndpointRouteBuilder endpoints) => endpoints.MapGrpcService<PilotLoginService>();
}

public class PilotClientAuthentication(IGrpcClientFactory factory) : ClientAuthentificationBase
{
    /// <summary>
    /// isLocalMode is ignored. The login always goes through the gRPC client for
    /// IAuthentificationService, using the ClientCredentials held by the base class.
    /// </summary>
    protected override Task<AuthenticationResult> AuthenticateClient(bool isLocalMode) =>
        factory.GetGrpcClientForService<IAuthentificationService>().LoginAsync(ClientCredentials, new CallContext());
}

public class NetworkTests
{
    public class PingStartup : WebApiStartupBase
    {
        public PingStartup() : base("Ping", null) { }

        public override void ConfigureServices(IServiceCollection services)
        {
            base.ConfigureServices(services);
            // The controller is in the test assembly, so it is added as an application part for
            // MVC to find its route.
            services.AddControllers().AddApplicationPart(typeof(PingController).Assembly);
        }
    }

    private sealed class PingHost : WebApiHost
    {
        public override void Start(int port, string baseAddress) => Start<PingStartup>(port, baseAddress);
    }

    [Fact]
    public async Task WebApi_RateLimitWindow_LetsMaxRequestsThroughThenRefuses()
    {
        var host = new PingHost();
        var started = new TaskCompletionSource();
        // The test waits up to 30 seconds for AfterStarting before building the HTTP client from
        // CurrentWebApiUri.
        host.AfterStarting = () => started.TrySetResult();
        host.Start(TestPorts.Free(), "127.0.0.1");
        try
        {
            await started.Task.WaitAsync(TimeSpan.FromSeconds(30));
            using var http = new HttpClient { BaseAddress = new Uri(host.CurrentWebApiUri) };
            var codes = new List<HttpStatusCode>();
            for (int i = 0; i < 3; i++)
                codes.Add((await http.GetAsync("ping")).StatusCode);
            // The third call goes beyond MaxRequests = 2 and is refused with 429 Too Many
            // Requests.
            Assert.Equal([HttpStatusCode.OK, HttpStatusCode.OK, (HttpStatusCode)429], codes);
        }
        finally
        {
            host.Stop();
        }
    }

    [Fact]
    public async Task Grpc_ClientAuthenticatesToServerAndGetsToken_WrongPasswordRefused()
    {
        int port = TestPorts.Free();
        var authent = new PilotAuthentService();
        var container = new WindsorContainer();
        // The server resolves IAuthentService from this container, so PilotLoginService uses this
        // instance. That lets the test look up the issued token on it later.
        container.Register(Component.For<IAuthentService>().Instance(authent));
        var server = new AspNetHostBuilderBase(new RpcServerConfiguration { ConnectMode = RpcConnectMode.Grpc, UriServer = "127.0.0.1", Port = port },
            new WindsorServiceProviderFactoryCustom(container), null);
        // RunAsync is not awaited and the server starts in the background, so the login below is
        // retried.
        server.RunAsync<PilotGrpcStartup>(NLog.LogManager.GetCurrentClassLogger());

        using var channels = new GrpcClientChannelManager();
        channels.CreateNewChannelForAddress<IAuthentificationService>(new Uri($"http://127.0.0.1:{port}"), new GrpcChannelOptions());
        var client = new PilotClientAuthentication(new GrpcClientFactory(channels));
        ClientCredentials Login(string pwd) => new() { IdClient = Guid.NewGuid(), UserLogin = "pilot", UserPassword = pwd, VersionClient = "1.0.0" };
        try
        {
            Atom.Core.Result res = null;
            // Allows up to 100 attempts, 100 ms apart on Unavailable, which gives the server about
            // 10 seconds to start listening. Any other RpcException leaves the loop and fails the
            // test.
            for (int i = 0; i < 100 && res == null; i++)
            {
                try { res = await client.AuthenticateClient(Login("secret")); }
                catch (RpcException e) when (e.StatusCode == StatusCode.Unavailable) { await Task.Delay(100); }
            }

            Assert.True(res?.IsSuccess, res?.ErrorMsg);
            Assert.True(client.IsAuthentificated);
            // The token the client received maps back to the login "pilot" in the server-side
            // service.
            Assert.Equal("pilot", authent.GetClientInfoByTokenId(client.TokenId)?.UserLogin);
            // A wrong password reaches the client as an RpcException with status Unauthenticated,
            // not as a failed result.
            var refused = await Assert.ThrowsAsync<RpcException>(() => client.AuthenticateClient(Login("wrong")));
            Assert.Equal(StatusCode.Unauthenticated, refused.StatusCode);
        }
        finally
        {
            server.StopAsync();
        }
    }

    /// <summary>The client's handler, with the task RmMessageHelper.GetTask gives this reply (the
    /// helper loads every message type, the drivers' WPF colour among them).</summary>
    private sealed class EventsClientHandler : LorroRixClientMessageHandler
    {
        protected override IServerResultTask CreateTask(IMessage msg) => new SrtGetAllEvents((WcfMsgGetAllEvents)msg);
    }

    [Fact]
    public async Task SynchronousRequest_AnsweredRaw_ReturnsTheReplyAfterItsResultTaskFilledTheModel_AlsoWhenTheReplyCameFirst()
    {
        // The reply's place in the protobuf model, as KnownTypeListGenerated.InitializeProtobufTypes
        // sets it (which registers every message, the drivers' WPF colour among them).
        var root = RuntimeTypeModel.Default.Add(typeof(IMessage), true);
        // Builds the inheritance chain IMessage, Message, WcfMessageLorroRix, WcfMsgGetAllEvents,
        // with subtype numbers and no constructor calls. Server and client both use
        // RuntimeTypeModel.Default in this process, so this one chain serves both serialization
        // and deserialization.
        root.UseConstructor = false;
        root.AddSubType(10096, typeof(Message<int, IEnumerable<Event>>));
        RuntimeTypeModel.Default.Add(typeof(Message<int, IEnumerable<Event>>), true).AddSubType(10097, typeof(WcfMessageLorroRix<int, IEnumerable<Event>>)).UseConstructor = false;
        RuntimeTypeModel.Default.Add(typeof(WcfMessageLorroRix<int, IEnumerable<Event>>), true).AddSubType(10098, typeof(WcfMsgGetAllEvents)).UseConstructor = false;
        RuntimeTypeModel.Default.Add(typeof(WcfMsgGetAllEvents), true).UseConstructor = false;

        // The client model behind the licence check (see ClientModelTests), as the result task resolves it.
        var events = new EventManager();
        // The shared client model gets this EventManager in its private field, so the result task
        // fills an object the test can read.
        typeof(LorroRixClientModel).GetField("_eventManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(ClientModelTests.Model(), events);

        // The server answers its sender through the broadcaster, raw by default (LorroRixConfig.UseRawMessages).
        var broadcaster = new BroadcasterService(new LorroRix.ModelMetier.Service.Grpc.AuthentificationService());
        var server = new LorroRix.ModelMetier.Service.Grpc.ServerMessageHandler(broadcaster);
        var toClient = Channel.CreateUnbounded<IMessage>();
        var clientId = Guid.NewGuid();
        // Messages for this client id are written to toClient. The requests below carry the same
        // IdClient, so the replies are routed there.
        broadcaster.SubscribeClient(new BroadcastClientInfo<IMessage>(new ClientInfo(null, "1", clientId, "client", "pilot", DateTime.Now, "pilot", "host", ClientInfoCategory.Client), toClient.Writer));
        var client = new EventsClientHandler();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        async Task Answer(WcfMsgGetAllEvents request, Event evt)
        {
            // The server fills the result and finishes the command. The broadcaster writes the
            // reply to toClient as a MessageRaw, and the test hands that raw message to the client
            // handler as if it arrived from the network.
            request.Result = [evt];
            server.WorkCommandFinished(request, null);
            var raw = await toClient.Reader.ReadAsync(cts.Token);
            Assert.IsType<MessageRaw>(raw);
            client.EnqueueMessage(raw);
        }

        // The caller waits, then the reply comes.
        var first = new WcfMsgGetAllEvents { Client = new ClientCredentials { IdClient = clientId } };
        // The wait is registered before the reply can arrive. WaitMessageSynchrone blocks, so it
        // runs on a pool thread.
        client.AddMessageSynchroneToWait(first.MsgId);
        // The model is read right after the wait returns, which shows the result task had already
        // filled it.
        var waiting = Task.Run(() => (Reply: client.WaitMessageSynchrone(first.MsgId), InModel: events.GetAllEvents().ToList()));
        await Answer(first, new Event { Id = 21, Name = "Spa" });
        var (reply, inModel) = await waiting.WaitAsync(cts.Token);
        Assert.Equal("Spa", Assert.IsType<WcfMsgGetAllEvents>(reply).Result.Single().Name);
        Assert.Equal("Spa", inModel.Single().Name);

        // The reply is handled before the caller starts waiting.
        var second = new WcfMsgGetAllEvents { Client = new ClientCredentials { IdClient = clientId } };
        var handled = new TaskCompletionSource();
        // MessageDone signals when the second reply has been handled, so the later
        // WaitMessageSynchrone starts only after the reply. This checks that a reply handled first
        // is still returned.
        client.MessageDone += (s, e) => { if (e.Message.MsgId == second.MsgId) handled.TrySetResult(); };
        client.AddMessageSynchroneToWait(second.MsgId);
        await Answer(second, new Event { Id = 22, Name = "Monza" });
        await handled.Task.WaitAsync(cts.Token);
        Assert.Equal("Monza", Assert.IsType<WcfMsgGetAllEvents>(client.WaitMessageSynchrone(second.MsgId)).Result.Single().Name);
        // The EventManager now holds the events from both replies, Spa and Monza.
        Assert.Equal(2, events.GetAllEvents().Count());
        broadcaster.Dispose();
    }
}
