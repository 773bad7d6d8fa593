using Castle.MicroKernel;
using Atom.Mvp;
using Atom.Network.Grpc.Client;
using LorroRix.Grpc.IService;
using System;
using System.Collections.Generic;

namespace LorroRix.Client.ModelMetier.Service.Grpc
{
    /// <summary>
    /// Usine de client gRpc locaux 
    /// </summary>
    /// <seealso cref="Atom.Network.Grpc.Client.IGrpcClientFactory" />
    public class LorroRixClientFactoryLocal : IGrpcClientFactory
    {
        private Dictionary<Type, object> implementationDictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="LorroRixClientFactoryLocal"/> class.
        /// </summary>
        public LorroRixClientFactoryLocal()
        {
            // Both services are resolved once at construction, so every later call returns the
            // same instances, and registrations must exist before this factory is built.
            IKernel kernel = MvpKernel.GetInstance().Kernel;
            this.implementationDictionary = new Dictionary<Type, object>();
            this.implementationDictionary.Add(typeof(IAuthentificationService), kernel.Resolve<IAuthentificationService>());
            this.implementationDictionary.Add(typeof(IDuplexService), kernel.Resolve<IDuplexService>());
        }

        /// <summary>
        /// Récupère le gRpc service.
        /// </summary>
        /// <typeparam name="TCh">The type of the canal de communication.</typeparam>
        /// <typeparam name="TServ">The type of the type de service.</typeparam>
        /// <returns>TServ.</returns>
        public TServ GetGrpcClientForService<TCh, TServ>()
            where TCh : class
            where TServ : class
        {
            // The channel type is ignored because local services are not reached through a
            // channel.
            return this.GetGrpcClientForService<TServ>();
        }

        /// <summary>
        /// Récupère le gRpc service.
        /// </summary>
        /// <typeparam name="TServ">The type of the type de service.</typeparam>
        /// <returns>TServ.</returns>
        public TServ GetGrpcClientForService<TServ>()
            where TServ : class
        {
            object impl;
            // Only IAuthentificationService and IDuplexService are registered; any other type
            // gives null rather than an exception.
            if (this.implementationDictionary.TryGetValue(typeof(TServ), out impl))
            {
                return impl as TServ;
            }
            else
            {
                return null;
            }
        }
    }
}
