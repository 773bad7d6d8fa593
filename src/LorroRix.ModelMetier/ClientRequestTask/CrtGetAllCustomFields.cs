/*
 * Fetches all custom fields from the custom field value service, forwarding the request argument
 * unchanged and storing the returned value as the result; failures are only logged.
 */
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtGetAllCustomFields : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, WcfMsgGetAllCustomFields>
    {
        public CrtGetAllCustomFields(WcfMsgGetAllCustomFields msg)
              : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                Msg.Result = Mdl.SrvCustomFieldValue.GetAllCustomFields(Msg.Arg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
