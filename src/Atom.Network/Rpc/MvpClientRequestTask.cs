/*
 * Base for client-side request tasks. At construction it takes the kernel from the MvpKernel
 * singleton and resolves an instance of the model type TA from it. It routes both logging
 * overrides to that model's logger. The finalize and before-execute hooks do nothing here.
 */
using Castle.MicroKernel;
using Atom.Mvp;

namespace Atom.Network.Rpc
{
    /// <summary>
    /// Classe de base pour les tâches effectuant des travaux côtés client du framework Atom.
    /// </summary>
    /// <typeparam name="TA">Type du business object</typeparam>
    /// <typeparam name="TM">Type du message</typeparam>
    public abstract class MvpClientRequestTask<TA, TM> : ClientRequestTask<TM>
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

        protected MvpClientRequestTask(TM msg)
            : base(msg)
        {
            _kernel = MvpKernel.GetInstance().Kernel;
            // Resolve returns object, so the cast is needed; if the type cannot be resolved,
            // construction of the task fails.
            _mdl = (TA)_kernel.Resolve(typeof(TA));
        }

        #endregion Constructor

        #region ClientRequestTask overrides

        public override void LogMessage(ClientInfo clientInfo)
        {
            if (Msg != null)
            {
                // Nothing is logged when there is no message; the text uses the message's
                // ToString, which is empty unless a subclass overrides it.
                Mdl.Logger.Info("#Received# " + Msg.GetType().Name + " " + Msg + 
                    " from " + clientInfo.ToString());
            }
        }

        public override void LogInfo(string txt)
        {
            Mdl.Logger.Info(txt);
        }

		protected override void FinalizeTask()
		{
		}

		protected override void BeforeExecuteTask()
		{
		}

		#endregion ClientRequestTask overrides
	}
}
