/*
 * Deletes drivers by id through the car and driver service, in the same way as the car deletion
 * request, and fills the message Result with the outcome.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtDeleteDrivers : MvpClientRequestTask<LorroRixModel, WcfMsgDeleteDrivers>
{
    public CrtDeleteDrivers(WcfMsgDeleteDrivers msg) : base(msg) { }

    protected override void ExecuteTask()
    {
        try
        {
            var success = false;
            string? error = null;

            // An absent or empty id list never calls the service: success stays false and error
            // stays null.
            if (!Msg.Arg.DriverIds.IsNullOrEmpty())
            {
                success = Mdl.SrvCarDriver.DeleteDrivers(Msg.Arg.DriverIds, out error);

                if (!success && string.IsNullOrEmpty(error)) error = $"Unable to delete the driver(s)";
            }

            Msg.Result = new(success ? Msg.Arg.DriverIds : null, Msg.Arg.InstanceId, error);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
