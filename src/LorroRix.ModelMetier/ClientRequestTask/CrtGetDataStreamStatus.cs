/*
 * Reports the data-stream and replayer status, picking one session id from whichever source holds
 * one; exceptions are only logged.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetDataStreamStatus : MvpClientRequestTask<LorroRixModel, WcfMsgGetDataStreamStatus>
{
    public CrtGetDataStreamStatus(WcfMsgGetDataStreamStatus msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            // isLive is true when the data source has no current session, meaning its id is 0 or
            // less.
            bool isLive = Mdl.SrvDataStream.DataSourceCurrentSessionId <= 0;
            bool isTime = Mdl.SrvReplayerLogsWithTimingServer.ReplayerCurrentSessionId > 0;

            long sessionId = 0;
            // With no data-source session, the timing-server replayer's session is used when
            // positive and the log replayer's otherwise; for example, data source 0 and timing
            // replayer 12 give 12, while data source 7 gives 7.
            if(isLive)
            {
                if(isTime)
                {
                    sessionId = Mdl.SrvReplayerLogsWithTimingServer.ReplayerCurrentSessionId;
                }
                else
                {
                    sessionId = Mdl.SrvReplayerLogs.ReplayerCurrentSessionId;
                }
            }
            else
            {
                sessionId = Mdl.SrvDataStream.DataSourceCurrentSessionId;
            }
            // Arg is echoed back, and the log replayer status is sent whichever source supplied
            // sessionId.
            Msg.Result = new WcfMsgGetDataStreamStatus.Results(
                Msg.Arg,
                sessionId,
                Mdl.SrvDataStream.Status,
                isLive,
                Mdl.SrvReplayerLogs.ReplayerCurrentStatus,
                isTime,
                string.Empty
            );
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
