/*
 * Base for server-side result tasks bound to one client message, kept in Msg, with subclasses
 * implementing ExecuteTask and FinalizeTask; a null message leaves Msg null.
 */
namespace Atom.Network.Rpc
{
    
    public abstract class ServerResultTask<TM> : IServerResultTask where TM : class, IMessage
    {
        private readonly TM _msg;

        /// <param name="msg">Message émit par le client</param>
        protected ServerResultTask(TM msg)
        {
            if (msg != null) _msg = msg;
        }
        public TM Msg { get { return _msg; } }

        public abstract void ExecuteTask();
        public abstract void FinalizeTask();
        
    }
}
