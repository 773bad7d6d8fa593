/*
 * Deletes the custom fields named in the request through the custom field and value service and
 * writes the outcome into the message Result.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtDeleteCustomFields : MvpClientRequestTask<LorroRixModel, WcfMsgDeleteCustomFields>
{
    public CrtDeleteCustomFields(WcfMsgDeleteCustomFields msg) : base(msg) { }

    protected override void ExecuteTask()
    {
        try
        {
            var success = false;
            string? error = null;

            if (!Msg.Arg.CustomFieldIds.IsNullOrEmpty())
            {
                success = Mdl.SrvCustomFieldValue.DeleteAllCustomFields(Msg.Arg.CustomFieldIds, out error);

                if (!success && string.IsNullOrEmpty(error)) error = $"Unable to delete the custom field(s)";
            }

            // On success the ids are echoed back; otherwise the ids are null, so an empty list
            // gives (null, InstanceId, null) because the service was never called.
            Msg.Result = new(success ? Msg.Arg.CustomFieldIds : null, Msg.Arg.InstanceId, error);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
