/*
 * Fills an in/out-times request from the times service by passing Id and IsSessionId straight
 * through; any exception is logged as a warning and not rethrown.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllInOutTimes : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllInOutTimes>
{
    public CrtGetAllInOutTimes(WcfMsgGetAllInOutTimes msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvTimes.GetAllInOutTimes(Msg.Arg.Id, Msg.Arg.IsSessionId);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
