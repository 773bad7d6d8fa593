/*
 * Deletes the race items named in a client request through the race item service and stores the
 * outcome as the message result, echoing the ids only on success and returning the caller's
 * instance id with it.
 */
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDeleteRaceItems : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, ObjectData.WcfMessages.WcfMsgDeleteRaceItems>
    {
        public CrtDeleteRaceItems(ObjectData.WcfMessages.WcfMsgDeleteRaceItems msg) : base(msg) { }

        protected override void ExecuteTask()
        {
            try
            {
                bool success = false;
                string? message = null;

                // A null or empty id list skips the service, leaving success false and the message
                // null in the reply.
                if (!Atom.Core.EnumerableTools.IsNullOrEmpty(Msg.Arg.RaceitemIds))
                {
                    success = Mdl.SrvRaceItem.DeleteRaceItems(Msg.Arg.RaceitemIds, out message);
                    if (!success && string.IsNullOrEmpty(message))
                    {
                        message = "Unable to delete the race item(s)";
                    }
                }

                Msg.Result = new ObjectData.WcfMessages.WcfMsgDeleteRaceItems.Results(
                    success ? Msg.Arg.RaceitemIds : null,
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
