/*
 * Turns a client request to change a log replayer's state into a call on one of two model
 * services, chosen by the IsReplayWithTimingServer flag of the message argument. The requested
 * Status picks the operation, and each operation returns the new status and fills an error
 * message. The result echoes the instance id, session id and flag back together with that status
 * and error. Any exception is only logged as a warning, so Result is not assigned on that path.
 */
namespace LorroRix.ModelMetier.ClientRequestTask
{
    using Atom.Network.Rpc;
    using ObjectData.WcfMessages;

    /// <summary>
    /// Define the message to set replayer logs data.
    /// </summary>
    public class CrtSetReplayerLogs : MvpClientRequestTask<LorroRixModel, WcfMsgSetReplayerLogs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrtSetReplayerLogs"/> class.
        /// </summary>
        /// <param name="msg">The message.</param>
        public CrtSetReplayerLogs(WcfMsgSetReplayerLogs msg)
                    : base(msg)
        {
        }

        #region Method

        /// <summary>
        /// Executes task.
        /// </summary>
        protected override void ExecuteTask()
        {
            try
            {
                string errorMessage = null;
                // Stays Stopped with a null error when the requested status matches no case,
                // because the default branches call no service.
                StaticData.ReplayerLogsStatus status = StaticData.ReplayerLogsStatus.Stopped;

                // The timing-server replayer also accepts Play, and its play and pause both take
                // the requested race time.
                if (this.Msg.Arg.IsReplayWithTimingServer)
                {
                    switch (this.Msg.Arg.Status)
                    {
                        case StaticData.ReplayerLogsStatus.Started:
                            // Only StartServer is given the raw data, stream type, session and
                            // instance id; the pass-time conversion flag is not used in this
                            // branch.
                            status = this.Mdl.SrvReplayerLogsWithTimingServer.StartServer(
                                        this.Msg.Arg.RawData,
                                        this.Msg.Arg.TypeDataStream,
                                        this.Msg.Arg.SessionId,
                                        this.Msg.Arg.InstanceId,
                                        out errorMessage);
                            break;

                        case StaticData.ReplayerLogsStatus.Play:
                            status = this.Mdl.SrvReplayerLogsWithTimingServer
                                        .PlayReplayer(this.Msg.Arg.ReplayWithTimingServerRacetime, out errorMessage);
                            break;

                        case StaticData.ReplayerLogsStatus.Paused:
                            status = this.Mdl.SrvReplayerLogsWithTimingServer
                                        .PauseReplayer(this.Msg.Arg.ReplayWithTimingServerRacetime, out errorMessage);
                            break;

                        case StaticData.ReplayerLogsStatus.Stopped:
                            status = this.Mdl.SrvReplayerLogsWithTimingServer.StopServer(out errorMessage);
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // Play has no case here, so it falls to default and reports Stopped without
                    // touching the replayer.
                    switch (this.Msg.Arg.Status)
                    {
                        case StaticData.ReplayerLogsStatus.Started:
                            // Starting here also forwards ConvertPassingToCurrentTimeOfTheDay,
                            // which the timing-server start does not receive.
                            status = this.Mdl.SrvReplayerLogs.StartReplayer(
                                        this.Msg.Arg.RawData,
                                        this.Msg.Arg.TypeDataStream,
                                        this.Msg.Arg.SessionId,
                                        this.Msg.Arg.ConvertPassingToCurrentTimeOfTheDay,
                                        this.Msg.Arg.InstanceId,
                                        out errorMessage);
                            break;

                        case StaticData.ReplayerLogsStatus.Paused:
                            status = this.Mdl.SrvReplayerLogs.PauseReplayer(out errorMessage);
                            break;

                        case StaticData.ReplayerLogsStatus.Stopped:
                            status = this.Mdl.SrvReplayerLogs.StopReplayer(out errorMessage);
                            break;

                        default:
                            break;
                    }
                }

                // Return the result.
                this.Msg.Result = new WcfMsgSetReplayerLogs.Results(this.Msg.Arg.InstanceId, errorMessage, status, this.Msg.Arg.SessionId, this.Msg.Arg.IsReplayWithTimingServer);
            }
            catch (System.Exception ex)
            {
                // Only the exception message and task type name are logged; the caller gets no
                // error text in Result.
                this.Mdl.Logger.Warn($"{this.GetType().Name}: {ex.Message}");
            }
        }

        #endregion Method
    }
}
