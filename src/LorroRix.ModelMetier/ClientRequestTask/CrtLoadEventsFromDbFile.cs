/*
 * Loads the events stored in a database file through the import service.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtLoadEventsFromDbFile(WcfMsgLoadEventsFromDbFile msg) : MvpClientRequestTask<LorroRixModel, WcfMsgLoadEventsFromDbFile>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                var result = Mdl.SrvImport.LoadEventsFromDbFile(Msg.Arg.DbfilePath);

                // The service returns one object that carries both Value and ErrorMsg, and both go
                // into the reply next to the request's instance id. A null result object would
                // throw here and end in the logged warning.
                Msg.Result = new WcfMsgLoadEventsFromDbFile.Results(result.Value, Msg.Arg.InstanceId, result.ErrorMsg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
