using Atom.Mvp;
using Castle.MicroKernel;

namespace Atom.Network.Rpc
{
    /// <summary>
    /// Classe de base pour les tâches effectuant des travaux côtés client du framework Atom.
    /// </summary>
    /// <typeparam name="TA">Type du business object</typeparam>
    /// <typeparam name="TM">Type du message</typeparam>
    public abstract class MvpServerResultTask<TA, TM> : ServerResultTask<TM>
        where TA : Model
        where TM : class, IMessage
    {
        #region Fields/Accessors

        private readonly IKernel _kernel;
        private readonly TA _mdl;

        protected TA Mdl
        {
            get { return _mdl; }
        }
        protected IKernel Kernel
        {
            get { return _kernel; }
        }

        #endregion Fields/Accessors

        #region Constructor

        /// <summary>
        /// Same model resolution as MvpClientRequestTask: TA must be registered in the container
        /// first.
        /// </summary>
        protected MvpServerResultTask(TM msg)
            : base(msg)
        {
            _kernel = MvpKernel.GetInstance().Kernel;
            _mdl = (TA)_kernel.Resolve(typeof(TA));
        }

        #endregion Constructor

        #region ServerResultTask overrides

        public override void FinalizeTask()
        {
        }

        #endregion ServerResultTask overrides
    }
}
