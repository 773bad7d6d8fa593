/*
 * Registers the program's components with a Castle Windsor kernel in four groups. Each group has
 * its own static flag, so a second call for the same group returns without registering anything.
 * The server and local component groups register the same database, authentication, broadcast,
 * message handler and gRPC server manager types. The local group swaps in a different model type
 * and adds two gRPC services. The service group registers the business services, stream factories
 * and a media web host. The local service group adds a separately named RPC host. Nothing here
 * orders the groups or ties them to one another.
 */
using Atom.Mvp.Factory;
using Atom.Mvp.WebApi;
using Atom.Network.Grpc.Server;
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using LorroRix.DatabaseSqlite;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ModelMetier;
using LorroRix.ModelMetier.Service;
using LorroRix.ModelMetier.Service.Grpc;

namespace LorroRix.Initialization;

/// <summary>
/// Static entry points only; all state lives in the four flags below, which the registration
/// methods read and set.
/// </summary>
public static class InitializationIoc
{
    /// <summary>
    /// The flags are static and not tied to a kernel, so once a group has run, calling it again
    /// with a different kernel registers nothing into that kernel.
    /// </summary>
    public static bool ServerServicesInitialized { get; private set; } = false;

    public static bool LocalServicesInitialized { get; private set; } = false;

    public static bool ServerComponentsInitialized { get; private set; } = false;

    public static bool LocalComponentsInitialized { get; private set; } = false;

    /// <summary>
    /// The LorroRixModel component is registered under the name passed in modelLabel with no
    /// ImplementedBy, so Castle builds LorroRixModel itself; callers resolving it by name must use
    /// that same label.
    /// </summary>
    public static void InitIocComponent(IKernel kernel, string modelLabel)
    {
        // Guard first, so a repeated call adds no second registration of the same services.
        if (ServerComponentsInitialized == true)
        {
            return;
        }

        // Singleton lifestyle means the kernel creates one instance on first resolve and hands
        // that same instance to every later consumer.
        kernel.Register(Component.For(typeof(IDbManager)).ImplementedBy(typeof(DbManagerSqlite)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(LorroRixModel)).Named(modelLabel).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IAuthentService)).ImplementedBy(typeof(AuthentificationService)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IBroadcasterService<IMessage>)).ImplementedBy(typeof(BroadcasterService)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(ServerMessageHandlerBase)).ImplementedBy(typeof(ServerMessageHandler)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IGrpcServerManager)).ImplementedBy(typeof(GrpcLorroRixServerManager)).LifeStyle.Is(LifestyleType.Singleton));

        // The flag is set only after every Register call has returned; if one throws, the flag
        // stays false and a retry starts again from the first registration.
        ServerComponentsInitialized = true;
    }

    /// <summary>
    /// Mirrors InitIocComponent, but the model comes from LorroRixModelLocal under a fixed name,
    /// and the two gRPC service contracts get implementations.
    /// </summary>
    public static void InitLocalIocComponent(IKernel kernel)
    {
        if (LocalComponentsInitialized == true)
        {
            return;
        }

        kernel.Register(Component.For(typeof(IDbManager)).ImplementedBy(typeof(DbManagerSqlite)).LifeStyle.Is(LifestyleType.Singleton));
        // The service type stays LorroRixModel, so consumers written against LorroRixModel receive
        // the local subclass when they resolve the name "ModelServerLocal".
        kernel.Register(Component.For(typeof(LorroRixModel)).ImplementedBy(typeof(LorroRixModelLocal)).Named("ModelServerLocal").LifeStyle.Is(LifestyleType.Singleton));

        kernel.Register(Component.For(typeof(IAuthentService)).ImplementedBy(typeof(AuthentificationService)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IBroadcasterService<IMessage>)).ImplementedBy(typeof(BroadcasterService)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(ServerMessageHandlerBase)).ImplementedBy(typeof(ServerMessageHandler)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IGrpcServerManager)).ImplementedBy(typeof(GrpcLorroRixServerManager)).LifeStyle.Is(LifestyleType.Singleton));

        // Transient lifestyle gives a new ServiceLogin or ServiceGrpcDuplex on each resolve,
        // unlike the singletons above.
        kernel.Register(Component.For(typeof(LorroRix.Grpc.IService.IAuthentificationService)).ImplementedBy(typeof(ServiceLogin)).LifeStyle.Is(LifestyleType.Transient));
        kernel.Register(Component.For(typeof(LorroRix.Grpc.IService.IDuplexService)).ImplementedBy(typeof(ServiceGrpcDuplex)).LifeStyle.Is(LifestyleType.Transient));

        LocalComponentsInitialized = true;
    }

    /// <summary>
    /// Adds only the local RPC host; it uses its own flag, so it runs independently of
    /// InitIocSevices.
    /// </summary>
    public static void InitLocalIocSevices(IKernel kernel)
    {
        if (LocalServicesInitialized == true)
        {
            return;
        }

        // The name "ServiceRpcServerLocal" differs from "ServiceRpcServer" in InitIocSevices, so
        // both hosts can sit under IServiceHostRpcServer in one kernel. A resolve by interface
        // alone gets whichever Castle registered first, and a resolve by name picks one
        // explicitly.
        kernel.Register(Component.For(typeof(IServiceHostRpcServer)).ImplementedBy(typeof(ServiceRpcServerLocal)).Named("ServiceRpcServerLocal").LifeStyle.Is(LifestyleType.Singleton));

        LocalServicesInitialized = true;
    }

    /// <summary>
    /// Registers the domain services as singletons, so each interface resolves to one shared
    /// instance for the kernel's life.
    /// </summary>
    public static void InitIocSevices(IKernel kernel, bool local)
    {
        if (ServerServicesInitialized == true)
        {
            return;
        }

        kernel.Register(Component.For(typeof(IServiceConfig)).ImplementedBy(typeof(ServiceConfig)).LifeStyle.Is(LifestyleType.Singleton));
        // Named so it can be told apart from the local RPC host, which registers under the same
        // interface.
        kernel.Register(Component.For(typeof(IServiceHostRpcServer)).ImplementedBy(typeof(ServiceHostGrpcServer)).Named("ServiceRpcServer").LifeStyle.Is(LifestyleType.Singleton));

        kernel.Register(Component.For(typeof(IServiceEventSession)).ImplementedBy(typeof(ServiceEventSession)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceTrack)).ImplementedBy(typeof(ServiceTrack)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceDataStream)).ImplementedBy(typeof(ServiceDataStream)).LifeStyle.Is(LifestyleType.Singleton));

        kernel.Register(Component.For(typeof(IServiceCarDriver)).ImplementedBy(typeof(ServiceCarDriver)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceTimes)).ImplementedBy(typeof(ServiceTimes)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceRaceItem)).ImplementedBy(typeof(ServiceRaceItem)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceRaceMessage)).ImplementedBy(typeof(ServiceRaceMessage)).LifeStyle.Is(LifestyleType.Singleton));

        kernel.Register(Component.For(typeof(IServiceReplayerLogs)).ImplementedBy(typeof(ServiceReplayerLogs)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceReplayerLogsWithTimingServer)).ImplementedBy(typeof(ServiceReplayerLogsWithTimingServer)).LifeStyle.Is(LifestyleType.Singleton));

        kernel.Register(Component.For(typeof(IServiceCustomFieldValue)).ImplementedBy(typeof(ServiceCustomFieldValue)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceCustomView)).ImplementedBy(typeof(ServiceCustomView)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceGps)).ImplementedBy(typeof(ServiceGps)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceGpsLivePosition)).ImplementedBy(typeof(ServiceGpsLivePosition)).LifeStyle.Is(LifestyleType.Singleton));

        kernel.Register(Component.For(typeof(IServiceVideoStream)).ImplementedBy(typeof(ServiceVideoStream)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceTextMessage)).ImplementedBy(typeof(ServiceTextMessage)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceMediaRecord)).ImplementedBy(typeof(ServiceMediaRecord)).LifeStyle.Is(LifestyleType.Singleton));

        kernel.Register(Component.For(typeof(IServiceClass)).ImplementedBy(typeof(ServiceClass)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceImport)).ImplementedBy(typeof(ServiceImport)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServicePitBoard)).ImplementedBy(typeof(ServicePitBoard)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IServiceReport)).ImplementedBy(typeof(ServiceReport)).LifeStyle.Is(LifestyleType.Singleton));

        // The factories are registered by their fully qualified type names from the
        // DataStream.Impl namespace, which this file does not import.
        kernel.Register(Component.For(typeof(IDataStreamFactory)).ImplementedBy(typeof(LorroRix.DataStream.Impl.DataStreamFactory)).LifeStyle.Is(LifestyleType.Singleton));
        kernel.Register(Component.For(typeof(IReplayerFactory)).ImplementedBy(typeof(LorroRix.DataStream.Impl.ReplayerFactory)).LifeStyle.Is(LifestyleType.Singleton));

        // Registered under the base type WebApiHost with the name "MediaWebApiHost", so code
        // asking for WebApiHost receives the media host.
        kernel.Register(Component.For(typeof(WebApiHost)).ImplementedBy(typeof(LorroRix.MediaWebAPI.MediaWebApiHost)).Named("MediaWebApiHost").LifeStyle.Is(LifestyleType.Singleton));

        ServerServicesInitialized = true;
    }

    /// <summary>
    /// The body is empty, so this call changes nothing in viewManager or in any kernel.
    /// </summary>
    public static void InitIocIhm(IViewFactory viewManager)
    {

    }
}
