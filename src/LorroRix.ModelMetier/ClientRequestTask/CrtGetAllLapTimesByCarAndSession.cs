/*
 * Fills a request for the lap times of one car in one session from the times service; exceptions
 * are logged as warnings and not rethrown.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllLapTimesByCarAndSession : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllLapTimesByCarAndSession>
{
    public CrtGetAllLapTimesByCarAndSession(WcfMsgGetAllLapTimesByCarAndSession msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            // CarId and SessionId are echoed into the result next to the lap times, so the reply
            // identifies its car and session.
            Msg.Result = new WcfMsgGetAllLapTimesByCarAndSession.Results(
                Msg.Arg.CarId, 
                Msg.Arg.SessionId,
                Mdl.SrvTimes.GetAllLapTimesByCarAndSession(Msg.Arg.CarId, Msg.Arg.SessionId)
            );
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
