/*
 * Hands the request argument to the race-message service and stores its answer as the result;
 * exceptions are logged as warnings and swallowed.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllRaceMessages : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllRaceMessages>
{
    public CrtGetAllRaceMessages(WcfMsgGetAllRaceMessages msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvRaceMsg.GetAllRaceMessages(Msg.Arg);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
