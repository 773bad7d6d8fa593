/*
 * Deletes the cars whose ids arrive in the request through the car and driver service, then stores
 * the outcome in the same message as its Result; an exception is logged as a warning instead.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtDeleteCars : MvpClientRequestTask<LorroRixModel, WcfMsgDeleteCars>
{
    public CrtDeleteCars(WcfMsgDeleteCars msg) : base(msg) { }

    protected override void ExecuteTask()
    {
        try
        {
            var success = false;
            string? error = null;

            if (!Msg.Arg.CarIds.IsNullOrEmpty())
            {
                success = Mdl.SrvCarDriver.DeleteCars(Msg.Arg.CarIds, out error);

                // A failure reported without any text gets the generic message below.
                if (!success && string.IsNullOrEmpty(error)) error = $"Unable to delete the car(s)";
            }

            Msg.Result = new(success ? Msg.Arg.CarIds : null, Msg.Arg.InstanceId, error);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
