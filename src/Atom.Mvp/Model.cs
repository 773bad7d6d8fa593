using System;
using Atom.Core.Listener;

namespace Atom.Mvp
{
    /// <summary>
    /// Mod???le afin de permettre la gestion de connexion ?? la base de donn??e
    /// </summary>
    [Castle.Core.Singleton]
    public abstract class Model : MvpObject
    {
        protected readonly IServiceListening _srvListener;
        protected IApp _app = null;

        #region constructors
        /// <summary>
        /// Constructeur de classe Model
        /// </summary>
        protected Model()
            : base()
        {
            // Each model gets a fresh identifier at construction, so two instances of the same
            // model type never share an InstanceID.
            InstanceID = Guid.NewGuid();

            // Security Check
            string errMsg;
            // The security check runs before anything is resolved; if it fails, the constructor
            // throws and no model is created.
            if (!Atom.Core.Security.AtomSecurity.CheckSecurity(out errMsg))
            {
                throw new Exception("AtomSecurity Error : " + errMsg);
            }

            // When the model is created, it is systematically registered ?? the listener service
            _srvListener = MvpKernel.GetInstance().Kernel.Resolve<IServiceListening>("Listener");
        }
        #endregion

        #region properties
        public Guid InstanceID { get; private set; }
        public virtual bool IsLocalMode { get; set; }

        public abstract void Init();

        /// <summary>
        /// Retourne l'IApp
        /// </summary>
        /// <returns></returns>
        public IApp App { get; private set; }

        /// <summary>
        /// Both the protected field and the public property are set here, so subclasses reading
        /// either one see the same application.
        /// </summary>
        public void SetApp(IApp app)
        {
            _app = app;
            App = app;
        }

        public void SetMessageSplashDevExpress(string msg)
        {
            _app?.SetMessageSplashDevExpress(msg);
        }

        #endregion

        #region methods

        /// <summary>
        /// Virtual Method to ??Connect?? the model
        /// </summary>
        public virtual void ConnectToDatabase()
        { }

        public virtual void LoadData()
        { }

        #endregion
    }
}
