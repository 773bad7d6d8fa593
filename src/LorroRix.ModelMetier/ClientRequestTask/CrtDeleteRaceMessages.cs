/*
 * Deletes the race messages listed in a client request through the race message service and writes
 * a result that echoes the messages only when deletion succeeded, along with the request's
 * instance id and any error text.
 */
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDeleteRaceMessages : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, ObjectData.WcfMessages.WcfMsgDeleteRaceMessages>
    {
        public CrtDeleteRaceMessages(ObjectData.WcfMessages.WcfMsgDeleteRaceMessages msg) : base(msg) { }

        protected override void ExecuteTask()
        {
            try
            {
                bool success = false;
                string? message = null;

                if (!Atom.Core.EnumerableTools.IsNullOrEmpty(Msg.Arg.RaceMessages))
                {
                    success = Mdl.SrvRaceMsg.DeleteRaceMessages(Msg.Arg.RaceMessages, out message);

                    // A failed delete whose service gave no reason still gets a generic text, so
                    // clients can tell a failure from an empty request.
                    if (!success && string.IsNullOrEmpty(message))
                    {
                        message = "Unable to delete the race message(s)";
                    }
                }

                Msg.Result = new ObjectData.WcfMessages.WcfMsgDeleteRaceMessages.Results(
                    success ? Msg.Arg.RaceMessages : null,
                    Msg.Arg.InstanceId,
                    message);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
