/*
 * Saves a batch of cars through the car and driver service and replies with the saved cars as an
 * array, the request's instance id and an error message.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetCars(WcfMsgSetCars msg) : MvpClientRequestTask<LorroRixModel, WcfMsgSetCars>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                string? errorMessage = null;

                var cars = Mdl.SrvCarDriver.SetCars(Msg.Arg.Cars, out errorMessage);

                // When SetCars returns null without giving a reason, a generic message is put in
                // its place. This means a reply with no cars always carries some text. A message
                // that the service does give is kept as it is.
                if (cars is null && string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Unable to set car(s).";
                }

                Msg.Result = new WcfMsgSetCars.Results(cars?.ToArray(), Msg.Arg.InstanceId, errorMessage);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
