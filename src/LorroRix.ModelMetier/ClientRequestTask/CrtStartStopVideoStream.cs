namespace LorroRix.ModelMetier.ClientRequestTask
{
    using System.Linq;
    using System.Threading;
    using Atom.Network.Rpc;
    using ObjectData.WcfMessages;
    using LorroRix.StaticData;

    /// <summary>
    /// Define the start stop client request task.
    /// </summary>
    public class CrtStartStopVideoStream : MvpClientRequestTask<LorroRixModel, WcfMsgStartStopVideoStream>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrtStartStopVideoStream"/> class.
        /// </summary>
        /// <param name="msg">The start stop message.</param>
        public CrtStartStopVideoStream(WcfMsgStartStopVideoStream msg)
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

                // DoStart takes precedence over DoStopAll when both are set.
                if (this.Msg.Arg.DoStart)
                {
                    // Start the video stream.
                    this.Mdl.SrvVideoStream.Start(this.Msg.Arg.VideoStreams, out errorMessage);
                }
                else if (this.Msg.Arg.DoStopAll)
                {
                    // Stop all the video streams.
                    this.Mdl.SrvVideoStream.StopAll(this.Msg.Arg.VideoStreams, out errorMessage);
                }
                else
                {
                    // Stop the video stream.
                    this.Mdl.SrvVideoStream.Stop(this.Msg.Arg.VideoStreams, out errorMessage);
                }

                // Waits 100 ms after the command before reading status, presumably so the reported
                // status reflects the change.
                Thread.Sleep(100);

                // Get global status.
                VideoStreamStatus globalStatus = this.Mdl.SrvVideoStream.GetGlobalStatus(this.Msg.Arg.VideoStreams?.Select(x => x.VideoStreamId), out string globalErrorMessage);

                // Create the result.
                this.Msg.Result = new WcfMsgStartStopVideoStream.Results(this.Msg.Arg.VideoStreams, errorMessage == null ? globalErrorMessage : $"{errorMessage}\n{globalErrorMessage}", globalStatus);
            }
            catch (System.Exception ex)
            {
                // On exception Result is not set and only a warning is logged.
                this.Mdl.Logger.Warn($"{this.GetType().Name}: {ex.Message}");
            }
        }

        #endregion Method
    }
}
