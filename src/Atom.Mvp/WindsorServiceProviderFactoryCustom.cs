/*
 * Adapts a Windsor container to Microsoft.Extensions.DependencyInjection, building or adopting a
 * root container and creating a root scope. Each Register override calls the base registration
 * only when the container has no component for that service yet. A container that already
 * registers IWindsorContainer, IServiceProvider or IServiceScopeFactory therefore keeps its own.
 */
using Castle.Windsor;
using Castle.Windsor.Extensions.DependencyInjection;
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Atom.Mvp
{
    /// <summary>
    /// https://github.com/castleproject/Windsor.DependencyInjection
    /// </summary>
    public sealed class WindsorServiceProviderFactoryCustom : WindsorServiceProviderFactoryBase
    {
        public WindsorServiceProviderFactoryCustom()
        {
            CreateRootContainer();
            CreateRootScope();
        }

        /// <summary>
        /// Adopts an existing container instead of creating one; the Register guards keep its
        /// earlier registrations.
        /// </summary>
        public WindsorServiceProviderFactoryCustom(IWindsorContainer container)
        {
            SetRootContainer(container);
            CreateRootScope();
        }

        protected override void RegisterContainer(IWindsorContainer container)
        {
            if (!container.Kernel.HasComponent(typeof(IWindsorContainer)))
            {
                base.RegisterContainer(container);
            }
        }

        protected override void RegisterProviders(IWindsorContainer container)
        {
            if (!container.Kernel.HasComponent(typeof(IServiceProvider)))
            {
                base.RegisterProviders(container);
            }
        }

        protected override void RegisterFactories(IWindsorContainer container)
        {
            if (!container.Kernel.HasComponent(typeof(IServiceScopeFactory)))
            {
                base.RegisterFactories(container);
            }
        }

    }
}
