/*
 * Deletes the lap times carried in the request through the times service and answers on the
 * message with them on success.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtDeleteLapTimes : MvpClientRequestTask<LorroRixModel, WcfMsgDeleteLapTimes>
{
    public CrtDeleteLapTimes(WcfMsgDeleteLapTimes msg) : base(msg) { }

    protected override void ExecuteTask()
    {
        try
        {
            var success = false;
            string? error = null;

            if (!Msg.Arg.LapTimes.IsNullOrEmpty())
            {
                success = Mdl.SrvTimes.DeleteLapTimes(Msg.Arg.LapTimes, out error);

                // The service may fail without text; this fallback keeps the error non-empty for
                // any failed call.
                if (!success && string.IsNullOrEmpty(error)) error = $"Unable to delete the lap time(s)";
            }

            Msg.Result = new(success ? Msg.Arg.LapTimes : null, Msg.Arg.InstanceId, error);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
