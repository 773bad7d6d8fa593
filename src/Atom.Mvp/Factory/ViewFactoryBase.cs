using System;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using NLog;

namespace Atom.Mvp.Factory
{
    /// <summary>
    /// Represents an abstract base class for a view factory.
    /// </summary>
    public abstract class ViewFactoryBase
    {
        #region Constants

        /// <summary>
        /// Represents a constant string used as a tag for a presenter.
        /// </summary>
        protected const string PresenterTag = "Presenter";

        /// <summary>
        /// Represents a constant string used as a tag for views.
        /// </summary>
        protected const string ViewTag = "View";

        /// <summary>
        /// Represents the suffix separator used in the view factory.
        /// </summary>
        protected const string SuffixSeparatorConst = "[|]";

        /// <summary>
        /// Synchronization lock object used to guard non-reentrant operations.
        /// </summary>
        protected static readonly object Lock = new object();

        #endregion

        #region Variables

        /// <summary>
        /// Represents a private field to store an instance of the IKernel interface.
        /// </summary>
        protected readonly IKernel _kernel;

        /// <summary>
        /// Represents a Logger object for logging purposes.
        /// </summary>
        Logger _logger;

        #endregion

        #region Constuctor

        /// <summary>
        /// Initializes a new instance of the ViewFactoryBase class.
        /// </summary>
        protected ViewFactoryBase()
        {
            // The kernel comes from a process-wide singleton, so every factory registers into and
            // resolves from the same container.
            _kernel = MvpKernel.GetInstance().Kernel;
            _logger = LogManager.GetCurrentClassLogger();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the logger for the class.
        /// </summary>
        /// <returns>The logger for the class.</returns>
        public Logger Logger { get => _logger is not null ? _logger : LogManager.CreateNullLogger(); set => _logger = value; }

        #endregion

        #region Methods

        /// <summary>
        /// Registers a view and its associated presenter with the view factory.
        /// </summary>
        /// <param name="keyName">The name of the key used to register the view and presenter.</param>
        /// <param name="presenterType">The type of the presenter associated with the view. This type must implement IPresenter.</param>
        /// <param name="viewType">The type of the view to be registered. This type should implement IView.</param>
        /// <param name="iViewType">The type of the interface for the view.</param>
        public virtual void RegisterView(string keyName, Type presenterType, Type viewType, Type iViewType)
        {
            // The view is transient so each resolve yields a new view; the key is keyName plus
            // "View".
            _kernel.Register(Component.For(iViewType).ImplementedBy(viewType).Named(keyName + ViewTag).LifeStyle.Transient);
            // The presenter gets the container's default lifestyle, unlike the transient view; its
            // key is keyName plus "Presenter", which CreatePresenter resolves by.
            _kernel.Register(Component.For(presenterType).Named(keyName + PresenterTag));
        }

        /// <summary>
        /// Registers a presenter with the view factory.
        /// </summary>
        /// <param name="keyName">The key name for the presenter.</param>
        /// <param name="presenterType">The type of the presenter.</param>
        public virtual void RegisterPresenter(string keyName, Type presenterType)
        {
            _kernel.Register(Component.For(presenterType).Named(keyName + PresenterTag));
        }

        #endregion
    }
}
