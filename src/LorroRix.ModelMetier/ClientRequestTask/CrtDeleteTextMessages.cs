/*
 * Deletes the text messages in a client request through the text message service and replies with
 * the messages on success or null otherwise, plus the instance id and any error text.
 */
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDeleteTextMessages : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, ObjectData.WcfMessages.WcfMsgDeleteTextMessages>
    {
        public CrtDeleteTextMessages(ObjectData.WcfMessages.WcfMsgDeleteTextMessages msg) : base(msg) { }

        protected override void ExecuteTask()
        {
            try
            {
                bool success = false;
                string? message = null;

                if (!Atom.Core.EnumerableTools.IsNullOrEmpty(Msg.Arg.TextMessages))
                {
                    success = Mdl.SrvTextMessage.DeleteTextMessages(Msg.Arg.TextMessages, out message);
                    // The service's own reason is kept when present; the generic text only fills
                    // in when it gave none.
                    if (!success && string.IsNullOrEmpty(message))
                    {
                        message = "Unable to delete the text message(s)";
                    }
                }

                Msg.Result = new ObjectData.WcfMessages.WcfMsgDeleteTextMessages.Results(
                    success ? Msg.Arg.TextMessages : null,
                    Msg.Arg.InstanceId,
                    message);
            }
            catch (Exception ex)
            {
                // Exceptions are logged as warnings and no result is set.
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
