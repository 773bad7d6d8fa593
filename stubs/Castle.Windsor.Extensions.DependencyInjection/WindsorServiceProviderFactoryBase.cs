// Stand-in for WindsorServiceProviderFactoryBase of the package Castle.Windsor.Extensions.DependencyInjection,
// which no registry here serves. The registration work is done by the served package
// Castle.Windsor.MsDependencyInjection (WindsorRegistrationHelper); this class keeps the base API
// the project derives from (root container and the overridable registration steps).
using Castle.Windsor.MsDependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace Castle.Windsor.Extensions.DependencyInjection
{
    /// <summary>
    /// Lets Microsoft.Extensions.DependencyInjection (the ASP.NET Core host) resolve its services
    /// from a Windsor container.
    /// </summary>
    public abstract class WindsorServiceProviderFactoryBase : IServiceProviderFactory<IWindsorContainer>
    {
        protected IWindsorContainer rootContainer;

        protected virtual void CreateRootContainer()
        {
            SetRootContainer(new WindsorContainer());
        }

        protected virtual void SetRootContainer(IWindsorContainer container)
        {
            rootContainer = container;
        }

        /// <summary>
        /// Scopes are opened by the adapter's scope factory; nothing to prepare here.
        /// </summary>
        protected virtual void CreateRootScope()
        {
        }

        // The three steps below are done together by the adapter when CreateBuilder adds the
        // services (container, IServiceProvider, IServiceScopeFactory); they stay as hooks.
        protected virtual void RegisterContainer(IWindsorContainer container)
        {
        }

        protected virtual void RegisterProviders(IWindsorContainer container)
        {
        }

        protected virtual void RegisterFactories(IWindsorContainer container)
        {
        }

        public virtual IWindsorContainer CreateBuilder(IServiceCollection services)
        {
            RegisterContainer(rootContainer);
            RegisterProviders(rootContainer);
            RegisterFactories(rootContainer);
            WindsorRegistrationHelper.AddServices(rootContainer, services);
            return rootContainer;
        }

        public virtual System.IServiceProvider CreateServiceProvider(IWindsorContainer container)
        {
            return container.Resolve<System.IServiceProvider>();
        }
    }
}
