/*
 * Saves custom values through the same service that stores the custom fields. The reply holds the
 * stored values as an array, the instance id and an error message.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetCustomValues(WcfMsgSetCustomValues msg) : MvpClientRequestTask<LorroRixModel, WcfMsgSetCustomValues>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                string? errorMessage = null;

                var values = Mdl.SrvCustomFieldValue.SetCustomValues(Msg.Arg.CustomValues, out errorMessage);

                // If no values come back and the service gave no reason, a default message is
                // supplied. Otherwise the service's own text is sent unchanged, even when values
                // were returned.
                if (values is null && string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Unable to set custom values(s).";
                }

                Msg.Result = new WcfMsgSetCustomValues.Results(values?.ToArray(), Msg.Arg.InstanceId, errorMessage);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
