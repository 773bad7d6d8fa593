/*
 * Imports one event, chosen by id, from a database file through the import service. The reply
 * holds the service's result, the request's instance id passed back unchanged, and the error text
 * the service returns through its out parameter.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtImportEvent(WcfMsgImportEvent msg) : MvpClientRequestTask<LorroRixModel, WcfMsgImportEvent>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                Msg.Result = new WcfMsgImportEvent.Results(Mdl.SrvImport.ImportEvent(Msg.Arg.DbfilePath, Msg.Arg.EventId, out var errorMsg), Msg.Arg.InstanceId, errorMsg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
