/*
 * Fills an intermediate-times request from the times service with the request's Id and
 * IsSessionId; an exception is only logged, leaving Msg.Result unassigned.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllInterTimes : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllInterTimes>
{
    public CrtGetAllInterTimes(WcfMsgGetAllInterTimes msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvTimes.GetAllInterTimes(Msg.Arg.Id, Msg.Arg.IsSessionId);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
