/*
 * Starts and stops the gRPC server that runs GrpcServerStartup. Starting drops any earlier child
 * container and copies raw-message and parallelism settings onto the broadcaster resolved from the
 * MVP kernel. It then attaches a new Windsor child container for the ASP.NET host and blocks until
 * the host is running. Stopping unsubscribes all clients, starts the host's shutdown and removes
 * the child container. The ApplicationClosing MVP message stops the server and then closes the
 * model database. Errors in these steps are logged as warnings rather than thrown.
 */
using Atom.Network.Communication.Rpc;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using Atom.Mvp;
using Castle.Windsor;
using Microsoft.Extensions.Logging.Abstractions;
using LorroRix.IService;
using System;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class ServiceHostGrpcServer : Service<LorroRixModel>,
                                  IServiceHostRpcServer, IDisposable
    {
        private GrpcAspNetHostBuilder _host;
        private IWindsorContainer _serverContainer;

        public ServiceHostGrpcServer()
        {
            SubscribeMvpMsg("ApplicationClosing", MsgPriority.Normal);
        }

        public void StartRpcServer(IRpcServerConfiguration rpcServerConfig)
        {
            try
            {
                MvpKernel kernel = MvpKernel.GetInstance();
                // Clearing an earlier container first lets StartRpcServer run again without
                // leaving an old child attached to the kernel container.
                DisposeServerContainer(kernel);
                IBroadcasterService<IMessage> broadCasterManager = kernel.Kernel.Resolve<IBroadcasterService<IMessage>>();
                // The broadcaster is resolved from the kernel, not from the new child container,
                // so these settings apply to the kernel's instance.
                broadCasterManager.UseRawMessages = rpcServerConfig.UseRawMessages;
                broadCasterManager.MaxDegreeOfParallelism = rpcServerConfig.MaxDegreeOfParallelism;
                _serverContainer = new WindsorContainer();
                // As a Windsor child, the server container can resolve components registered in
                // the application container.
                kernel.Container.AddChildContainer(_serverContainer);
                WindsorServiceProviderFactoryCustom serviceProviderFactory = new(_serverContainer);
                _host = new GrpcAspNetHostBuilder(rpcServerConfig, serviceProviderFactory,null);
                // Waits until the host listens, so a connect that follows finds it.
                _host.RunAsync<GrpcServerStartup>(Logger).Wait();
            }
            catch (Exception ex)
            {
                Logger.Warn("Error in method ServiceHostGrpcServer.StartRpcServer. Message: " + ex.Message);
            }
        }

        public void StopRpcServer()
        {
            try
            {
                MvpKernel kernel = MvpKernel.GetInstance();
                kernel.Kernel.Resolve<IBroadcasterService<IMessage>>()?.UnsubscribeAllClient();
                // StopAsync is started but not awaited before the container is removed.
                _host?.StopAsync();
                DisposeServerContainer(kernel);
            }
            catch (Exception ex)
            {
                Logger.Warn("Error in method ServiceHostGrpcServer.StopRpcServer. Message: " + ex.Message);
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case "ApplicationClosing":
                        StopRpcServer();
                        Mdl.CloseDb();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Error in method ServiceHostGrpcServer.OnMvpMsgreceived. Message: " + ex.Message);
            }
        }

        #region IDisposable Support
        private bool _disposedValue;


        /// <summary>
        /// Disposes the child container only; it is not detached from the kernel container and the
        /// host is not stopped here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _serverContainer?.Dispose();
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Detaches the child before disposing it, then nulls the field so a second call does
        /// nothing.
        /// </summary>
        private void DisposeServerContainer(MvpKernel kernel)
        {
            try
            {
                if (_serverContainer != null)
                {
                    kernel.Container.RemoveChildContainer(_serverContainer);
                    _serverContainer.Dispose();
                    _serverContainer = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Error in method ServiceHostGrpcServer.DisposeServerContainer. Message: " + ex.Message);
            }
        }
    }

}
