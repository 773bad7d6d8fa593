/*
 * Renames a report, chosen by id, through the report service. The reply holds the service's
 * result, its out error text, and the request's instance id passed back unchanged. An exception
 * only logs a warning.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtRenameReport(WcfMsgRenameReport msg) : MvpClientRequestTask<LorroRixModel, WcfMsgRenameReport>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                Msg.Result = new WcfMsgRenameReport.Results(Mdl.SrvReport.RenameReport(Msg.Arg.ReportId, Msg.Arg.ReportName, out var errorMsg), Msg.Arg.InstanceId, errorMsg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
