/*
 * Hands the request argument to the race-item service and stores its answer as the result;
 * exceptions are only logged as warnings.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllRaceItems : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllRaceItems>
{
    public CrtGetAllRaceItems(WcfMsgGetAllRaceItems msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvRaceItem.GetAllRaceItems(Msg.Arg);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
