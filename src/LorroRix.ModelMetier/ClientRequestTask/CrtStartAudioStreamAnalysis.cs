namespace LorroRix.ModelMetier.ClientRequestTask
{
    using Atom.Network.Rpc;
    using ObjectData.WcfMessages;

    /// <summary>
    /// Define the start audio stream analysis client request task.
    /// </summary>
    public class CrtStartAudioStreamAnalysis : MvpClientRequestTask<LorroRixModel, WcfMsgStartAudioStreamAnalysis>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrtStartAudioStreamAnalysis"/> class.
        /// </summary>
        /// <param name="msg">The start audio stream analysis message.</param>
        public CrtStartAudioStreamAnalysis(WcfMsgStartAudioStreamAnalysis msg)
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
                // Start the audio stream analysis.
                this.Mdl.SrvVideoStream.StartAudioStreamAnalysis(this.Msg.Arg.Sequences, out string errorMessage);

                // Create the result.
                this.Msg.Result = new WcfMsgStartAudioStreamAnalysis.Results(errorMessage);
            }
            catch (System.Exception ex)
            {
                // On exception no result is built; the failure is only logged.
                this.Mdl.Logger.Warn($"{this.GetType().Name}: {ex.Message}");
            }
        }

        #endregion Method
    }
}
