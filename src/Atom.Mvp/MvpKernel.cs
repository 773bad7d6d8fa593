/*
 * Holds one Castle Windsor container per process, created on first request under a lock. It
 * exposes the container, its kernel and a service-provider factory built on the same container,
 * plus a settable Initialized flag. Model and MvpObject constructors call GetInstance().Kernel to
 * resolve components, so they see only what was registered on this container. After ClearInstance,
 * the next GetInstance builds a new container with no registrations.
 */
using Castle.Core;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Microsoft.Extensions.DependencyInjection;

namespace Atom.Mvp
{
    /// <summary>
    /// Gestionnaire d'objets Mvp global (singleton)
    /// </summary>
    public class MvpKernel
    {
        #region instance & threading risk
        private static MvpKernel _instance = null;
        /// <summary>
        /// The same lock guards both creation and clearing, so concurrent first calls cannot build
        /// two containers.
        /// </summary>
        private static readonly object Padlock = new object();
        #endregion
        #region variables priv?s
        private readonly IWindsorContainer _container = null;
        private readonly Castle.MicroKernel.IKernel _kernel = null;
        private readonly IServiceProviderFactory<IWindsorContainer> _factoryProvider = null;
        /// <summary>
        /// Nothing in this class reads or sets this flag. It only reports what callers store
        /// through Initialized, and access is not locked.
        /// </summary>
        private bool isInitialized = false;
        #endregion
        #region constructeur
        /// <summary>
        /// Private Constructor
        /// </summary>
        private MvpKernel()
        {
            _container = new WindsorContainer();
            _kernel = _container.Kernel;
            // The factory wraps this same container, so services it produces share the kernel's
            // registrations.
            _factoryProvider = new WindsorServiceProviderFactoryCustom(_container);
        }
        #endregion
        #region propri?t?s
        /// <summary>
        /// Kernel
        /// </summary>
        public Castle.MicroKernel.IKernel Kernel
        {
            get
            {
                return _kernel;
            }
        }

        /// <summary>
        /// FactoryProvider
        /// </summary>
        public IServiceProviderFactory<IWindsorContainer> FactoryProvider
        {
            get
            {
                return _factoryProvider;
            }
        }

        /// <summary>
        /// IWindsorContainer
        /// </summary>
        public IWindsorContainer Container
        {
            get
            {
                return _container;
            }
        }

        public bool Initialized
        {
            get
            {
                return isInitialized;
            }
            set
            {
                isInitialized = value;
            }
        }
        #endregion

        #region methodes
        /// <summary>
        /// Don't forget that this class is a singleton, therefore must <b>only be accessed by the static GetInstance method</b>.
        /// </summary>
        /// <returns>The MvpKernel instance for the current application.</returns>
        public static MvpKernel GetInstance()
        {
            lock (Padlock)
            {
                if (_instance == null)
                {
                    _instance = new MvpKernel();
                }
                return _instance;
            }
        }

        public static void ClearInstance()
        {
            lock (Padlock)
            {
                // Only the static reference is dropped; the container is not disposed here.
                // Objects that already took its kernel keep using the old one.
                _instance = null;
            }
        }
        #endregion
    }
}
