/*
 * Passes the request argument to the track service and stores the returned track as the result;
 * exceptions are logged as warnings and swallowed.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetEventTrack : MvpClientRequestTask<LorroRixModel, WcfMsgGetEventTrack>
{
    public CrtGetEventTrack(WcfMsgGetEventTrack msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvTrack.GetEventTrack(Msg.Arg);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
