/*
 * Handles the server's reply to clearing all extrapolated laps by writing a log entry on the
 * client model's logger; nothing else in the model changes.
 */
using System;
using Atom.Network.Rpc;
using Atom.Mvp;
using Atom.Core;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtClearAllExtrapolatedLaps : MvpServerResultTask<LorroRixClientModel, WcfMsgClearAllExtrapolatedLaps>
    {

        public SrtClearAllExtrapolatedLaps(WcfMsgClearAllExtrapolatedLaps msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                // A null message or result is ignored silently; only a present result is logged.
                if (Msg?.Result != null)
                {
                    Mdl.Logger.Info(GetType().Name + "Extrapolated laps deleted");
                }
            }
            catch (Exception exc)
            {
                Mdl.Logger.Warn(GetType().Name + "Failed to delete extrapolated laps : "+exc.Message);
            }
        }
    }
}
