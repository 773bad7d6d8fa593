using System;
using Castle.MicroKernel;
using NLog;
using Atom.Mvp.Factory;
using Castle.MicroKernel.Registration;

namespace Atom.Mvp
{
    /// <summary>
    /// Base class for all Mvp objects
    /// </summary>
    public abstract class MvpObject : IMvpMsgObject
    {
        /// <summary>
        /// Gets the IKernel for the current application.
        /// It is passed to all objects to be able to use the Kernel
        /// </summary>
        private readonly IKernel _kernel = null;

        /// <summary>
        /// Logger never starts as null; the constructor then replaces this default.
        /// </summary>
        private Logger _logger = NLog.LogManager.CreateNullLogger();

        private readonly MvpMsgManager _msgMgr;


        private readonly IViewFactory _viewMgr = null;

        /// <summary>
        /// Initializes a new instance of the MvpObject class.
        /// </summary>
        protected MvpObject()
        {
            _logger = LogManager.GetCurrentClassLogger();

            // The kernel is fetched from the singleton, so an object built before ClearInstance
            // keeps the old kernel.
            _kernel = MvpKernel.GetInstance().Kernel;

            try
            {
                // A missing view factory is logged at Debug level and tolerated, so ViewManager
                // can be null for objects built without it.
                _viewMgr = Kernel.Resolve<IViewFactory>(MvpLabelComponent.ViewFactory);
            }
            catch (ComponentNotFoundException e)
            {
                Logger.Log(LogLevel.Debug, "Exception : {0}", e);
            }

            _msgMgr = MvpMsgManager.Instance;
        }

        /// <summary>
        /// This constructor bypasses the kernel singleton; any of its arguments may be null, and
        /// the null checks below then skip messaging.
        /// </summary>
        protected MvpObject(
            IKernel kernel,
            Logger logger,
            MvpMsgManager eventManager,
            IViewFactory viewManager)
        {
            _logger = logger;
            _kernel = kernel;
            _msgMgr = eventManager;
            _viewMgr = viewManager;
        }



        /// <summary>
        /// Gets the ILogger for the current application.
        /// It is passed to all objects to be able to log context-specific messages.
        /// </summary>        
        public Logger Logger { get { return _logger; } set { _logger = value; } }

        /// <summary>
        /// Gets the IViewFactory for the current application.
        /// It is passed to all objects to be able to use the factory
        /// </summary>
        public IViewFactory ViewManager { get { return _viewMgr; } }

        /// <summary>
        /// Gets the IKernel for the current application.
        /// It is passed to all objects to be able to use the Kernel
        /// </summary>
        protected IKernel Kernel { get { return _kernel; } }

        /// <summary>
        /// Gets the MvpMsgManager for the current application.
        /// It is passed to all objects to be able to send and subscribe to Mvp messages.
        /// </summary>
        protected MvpMsgManager EventMgr { get { return _msgMgr; } }

        /// <summary>
        /// Callback that will fire when a Message to wich this object has been subscribed as a listener is thrown.
        /// </summary>
        /// <param name="message">An string ID to determine the type of message being thrown.</param>
        /// <param name="args">Optional arguments to be sent as payload with the message.</param>
        public virtual void OnMvpMsgreceived(string message, object args)
        {
            // This default runs only when a subclass that subscribed to a message does not
            // override this method.
            Logger.Warn("OnMsgreceived: " + message + " non intercépté (la vue n'est pas enregistrée au prés du presenter)");
        }
        /// <summary>
        /// Send a Mvp message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public virtual void SendMvpMsg(string message, object args = null)
        {
            if (EventMgr != null)
            {
                EventMgr.Send(message, args);
            }
        }

        /// <summary>
        /// subscribing this Mvp message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="level"></param>
        public virtual void SubscribeMvpMsg(string message, MsgPriority level = MsgPriority.Normal)
        {
            if (EventMgr != null)
            {
                EventMgr.Subscribe(message, this, level);
            }
        }

        /// <summary>
        /// unsubscribing this Mvp message
        /// </summary>
        /// <param name="message"></param>
        public void UnsubscribeMvpMsg(string message)
        {
            if (EventMgr != null)
            {
                EventMgr.Unsubscribe(message, this);
            }
        }

        /// <summary>
        /// unsubscribing all Mvp message
        /// </summary>
        public void UnsubscribeForAllMvpMsg()
        {
            if (EventMgr != null)
            {
                EventMgr.UnsubscribeForAllMsg(this);
            }
        }
    }
}
