namespace LorroRix.ModelMetier.ClientRequestTask
{
    using Atom.Network.Rpc;
    using ObjectData.WcfMessages;

    /// <summary>
    /// Define the start stop data stream client request task.
    /// </summary>
    public class CrtStartStopDataStream : MvpClientRequestTask<LorroRixModel, WcfMsgStartStopDataStream>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrtStartStopDataStream"/> class.
        /// </summary>
        /// <param name="msg">The start stop data stream message.</param>
        public CrtStartStopDataStream(WcfMsgStartStopDataStream msg)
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
                string errorMessage = null;

                // DoStart false always means stop for this session id; there is no separate
                // stop-all case here.
                if (this.Msg.Arg.DoStart)
                {
                    // Start the data stream.
                    this.Mdl.SrvDataStream.Start(this.Msg.Arg.SessionId, this.Msg.Arg.InstanceId, out errorMessage);
                }
                else
                {
                    // Stop the data stream.
                    this.Mdl.SrvDataStream.Stop(this.Msg.Arg.SessionId, out errorMessage);
                }

                // Status is read after the call, so it reflects the stream's state after start or
                // stop even when the call reported an error.
                StaticData.DataStreamStatus status = this.Mdl.SrvDataStream.Status;

                // Create the result.
                this.Msg.Result = new WcfMsgStartStopDataStream.Results(this.Msg.Arg.SessionId, errorMessage, status);
            }
            catch (System.Exception ex)
            {
                // An exception leaves Result unset; only the log records it.
                this.Mdl.Logger.Warn($"{this.GetType().Name}: {ex.Message}");
            }
        }

        #endregion Method
    }
}
