namespace LorroRix.ModelMetier.ClientRequestTask
{
    using Atom.Network.Rpc;
    using ObjectData.WcfMessages;

    /// <summary>
    /// Define the set report client request task.
    /// </summary>
    public class CrtSetReport : MvpClientRequestTask<LorroRixModel, WcfMsgSetReport>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrtSetReport"/> class.
        /// </summary>
        /// <param name="msg">The set report message.</param>
        public CrtSetReport(WcfMsgSetReport msg)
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
                // Report and errorMessage come from SetReport as they are; no fallback message is
                // added if the report is null.
                ObjectData.Report report = this.Mdl.SrvReport.SetReport(this.Msg.Arg.Report, out string errorMessage);

                // Create the result.
                this.Msg.Result = new WcfMsgSetReport.Results(report, this.Msg.Arg.InstanceId, errorMessage);
            }
            catch (System.Exception ex)
            {
                // An exception leaves Result unset; the client gets no error text, only the log
                // records it.
                this.Mdl.Logger.Warn($"{this.GetType().Name}: {ex.Message}");
            }
        }

        #endregion Method
    }
}
