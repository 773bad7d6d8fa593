/*
 * Saves custom field definitions through the custom field and value service. The reply holds the
 * stored fields as an array, the request's instance id and an error message.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetCustomFields(WcfMsgSetCustomFields msg) : MvpClientRequestTask<LorroRixModel, WcfMsgSetCustomFields>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                string? errorMessage = null;

                var fields = Mdl.SrvCustomFieldValue.SetCustomFields(Msg.Arg.CustomFields, out errorMessage);

                // When the service gives back null and leaves its out text empty, a fixed message
                // is used instead. A null field list therefore never reaches the client without an
                // explanation.
                if (fields is null && string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Unable to set fields(s).";
                }

                Msg.Result = new WcfMsgSetCustomFields.Results(fields?.ToArray(), Msg.Arg.InstanceId, errorMessage);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
