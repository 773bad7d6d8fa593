/*
 * Deletes the speed entries in a client request through the times service and returns them in the
 * result only when deletion succeeded, with the instance id and an error text on failure.
 */
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDeleteSpeedAcs : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, ObjectData.WcfMessages.WcfMsgDeleteSpeedAcs>
    {
        public CrtDeleteSpeedAcs(ObjectData.WcfMessages.WcfMsgDeleteSpeedAcs msg) : base(msg) { }

        protected override void ExecuteTask()
        {
            try
            {
                bool success = false;
                string? message = null;

                // With no entries the service is not called, and the reply carries null entries
                // and no message, unlike a failed delete.
                if (!Atom.Core.EnumerableTools.IsNullOrEmpty(Msg.Arg.SpeedAcs))
                {
                    success = Mdl.SrvTimes.DeleteSpeedAcs(Msg.Arg.SpeedAcs, out message);
                    if (!success && string.IsNullOrEmpty(message))
                    {
                        message = "Unable to delete the speed(s).";
                    }
                }

                Msg.Result = new ObjectData.WcfMessages.WcfMsgDeleteSpeedAcs.Results(
                    success ? Msg.Arg.SpeedAcs : null,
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
