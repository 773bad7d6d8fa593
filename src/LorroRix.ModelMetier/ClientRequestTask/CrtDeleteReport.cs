/*
 * Deletes one report by id through the report service and answers with the deleted id, or -1 when
 * the service reports failure, together with the instance id and the service's error text.
 */
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDeleteReport : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, ObjectData.WcfMessages.WcfMsgDeleteReport>
    {
        public CrtDeleteReport(ObjectData.WcfMessages.WcfMsgDeleteReport msg) : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                if (Mdl.SrvReport.DeleteReport(Msg.Arg.ReportId, out var errorMsg))
                {
                    Msg.Result = new ObjectData.WcfMessages.WcfMsgDeleteReport.Results(Msg.Arg.ReportId, Msg.Arg.InstanceId, errorMsg);
                }
                else
                {
                    Msg.Result = new ObjectData.WcfMessages.WcfMsgDeleteReport.Results(-1, Msg.Arg.InstanceId, errorMsg);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, and Msg.Result is left unset in that case.
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
