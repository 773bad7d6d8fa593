/*
 * Answers the host's question of whether a type can be resolved as a service by asking a Windsor
 * container, and also accepts a few cases that the container itself may not have registered.
 */
using Castle.Windsor;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Atom.Network.Grpc.Server
{
    public class WindsorProvideIsService : IServiceProviderIsService
    {
        private readonly IWindsorContainer _container;

        public WindsorProvideIsService(IWindsorContainer container)
        {
            _container = container;
        }


        public bool IsService(Type serviceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException(nameof(serviceType));

            // Open generic definitions cannot be resolved directly, so they are never reported as
            // services.
            if (serviceType.IsGenericTypeDefinition)
                return false;

            // Check direct
            if (_container.Kernel.HasComponent(serviceType))
                return true;

            // Pour les types génériques construits (e.g. List<int>) -> vérifier la définition générique
            if (serviceType.IsConstructedGenericType)
            {
                var genericDef = serviceType.GetGenericTypeDefinition();
                // Si la définition est enregistrée, ou s'il s'agit de IEnumerable<>
                if (genericDef != null)
                {
                    // Any IEnumerable<T> counts as a service, whether or not T is registered.
                    if (genericDef == typeof(IEnumerable<>))
                        return true;

                    if (_container.Kernel.HasComponent(genericDef))
                        return true;
                }
            }

            // Accepter les abstractions DI courantes
            if (serviceType == typeof(IServiceProvider) || serviceType == typeof(IServiceScopeFactory) || serviceType == typeof(IServiceProviderIsService))
                return true;

            // Types reach here only when neither the container nor the cases above know them.
            return false;
        }
    }
}
