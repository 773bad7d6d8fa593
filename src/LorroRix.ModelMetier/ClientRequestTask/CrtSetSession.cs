namespace LorroRix.ModelMetier.ClientRequestTask
{
    using Atom.Network.Rpc;
    using ObjectData.WcfMessages;

    /// <summary>
    /// Define the set session client request task.
    /// </summary>
    public class CrtSetSession : MvpClientRequestTask<LorroRixModel, WcfMsgSetSession>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrtSetSession"/> class.
        /// </summary>
        /// <param name="msg">The set session message.</param>
        public CrtSetSession(WcfMsgSetSession msg)
                    : base(msg)
        {
        }

        #region Method

        /// <summary>
        /// Executes the task.
        /// </summary>
        protected override void ExecuteTask()
        {
            try
            {
                // Stays null when no session is sent, so the result carries a null session and
                // track and a zero third value.
                System.Tuple<ObjectData.Session, ObjectData.Track, long>? data = null;
                string errorMessage = null;

                // A null session skips the service call entirely and returns no error text either.
                if (this.Msg.Arg.Session != null)
                {
                    // Try to set session.
                    data = this.Mdl.SrvEventSession.SetSession(this.Msg.Arg.Session, out errorMessage);
                }

                // Create the result.
                this.Msg.Result = new WcfMsgSetSession.Results(data?.Item1, this.Msg.Arg.InstanceId, data?.Item2, data?.Item3 ?? 0, errorMessage);
            }
            catch (System.Exception ex)
            {
                // On exception Result is left unset and only a warning is logged.
                this.Mdl.Logger.Warn($"{this.GetType().Name}: {ex.Message}");
            }
        }

        #endregion Method
    }
}
