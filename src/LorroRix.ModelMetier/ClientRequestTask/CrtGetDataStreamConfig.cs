/*
 * Passes the request argument to the data-stream service and stores the returned configuration as
 * the result; exceptions are only logged as warnings.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetDataStreamConfig : MvpClientRequestTask<LorroRixModel, WcfMsgGetDataStreamConfig>
{
    public CrtGetDataStreamConfig(WcfMsgGetDataStreamConfig msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvDataStream.GetDataStreamConfig(Msg.Arg);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
