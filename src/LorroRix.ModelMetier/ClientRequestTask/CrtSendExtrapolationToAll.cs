/*
 * Stores the extrapolated laps for one car in the lap extrapolation manager, clearing all existing
 * laps first when ClearAllBeforeSet is set.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSendExtrapolationToAll(WcfMsgSendExtrapolationToAll msg) : MvpClientRequestTask<LorroRixModel, WcfMsgSendExtrapolationToAll>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                Mdl.LapExtrapolatedManager.SetExtrapolatedLaps(Msg.Arg.CarId, Msg.Arg.ExtrapolatedLaps, Msg.Arg.ClearAllBeforeSet);

                // The reply is built only after SetExtrapolatedLaps returns, and it passes back
                // the car id, the laps, the instance id and the flag unchanged. If the store
                // throws, no reply is set.
                Msg.Result = new WcfMsgSendExtrapolationToAll.Results(Msg.Arg.CarId, Msg.Arg.ExtrapolatedLaps, Msg.Arg.InstanceId, Msg.Arg.ClearAllBeforeSet);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
