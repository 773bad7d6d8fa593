/*
 * Fills the report-list request from the report service's GetAllReportWithoutContent call, with no
 * input from the request; exceptions are only logged.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllReport : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllReport>
{
    public CrtGetAllReport(WcfMsgGetAllReport msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvReport.GetAllReportWithoutContent();
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
