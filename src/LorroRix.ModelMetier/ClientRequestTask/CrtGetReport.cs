/*
 * Passes the request argument to the report service and stores the returned report as the result;
 * exceptions are logged and swallowed.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetReport : MvpClientRequestTask<LorroRixModel, WcfMsgGetReport>
{
    public CrtGetReport(WcfMsgGetReport msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvReport.GetReport(Msg.Arg);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
