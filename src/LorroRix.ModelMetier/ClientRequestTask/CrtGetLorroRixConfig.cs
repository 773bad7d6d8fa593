/*
 * Returns the config service's current Config object without reading the request argument;
 * exceptions are only logged as warnings.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetLorroRixConfig : MvpClientRequestTask<LorroRixModel, WcfMsgGetLorroRixConfig>
{
    public CrtGetLorroRixConfig(WcfMsgGetLorroRixConfig msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvConfig.Config;
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
