using System.Net;
using System.Net.Sockets;
using Atom.Mvp;
using Atom.Network.Communication.Rpc;
using Atom.Network.Grpc.Client;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using Castle.Windsor;
using Grpc.Core;
using Grpc.Net.Client;
using LorroRix.Grpc.IService;
using LorroRix.Initialization;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.ModelMetier;
using LorroRix.ModelMetier.Service.Grpc;
using LorroRix.StaticData;
using ProtoBuf.Grpc;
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
        var user = new ClientCredentials { IdClient = Guid.NewGuid(), UserLogin = "pilot", UserPassword = "pwd", VersionClient = "99.0.0.0" };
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
    public async Task ServerMessageHandler_SendsAToSenderResultOnlyToItsSender_AndAnAllResultToEveryClient()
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
        handler.WorkCommandFinished(new WcfMsgDatabaseChanging(new WcfMsgDatabaseChanging.Arguments("other.db", Guid.Empty)) { Client = new ClientCredentials { IdClient = idA } }, null);
        Assert.IsType<WcfMsgDatabaseChanging>(await a.Reader.ReadAsync(cts.Token));
        Assert.IsType<WcfMsgDatabaseChanging>(await b.Reader.ReadAsync(cts.Token));
        await Task.Delay(200);
        Assert.False(b.Reader.TryRead(out _));
        broadcaster.Dispose();
    }

}
