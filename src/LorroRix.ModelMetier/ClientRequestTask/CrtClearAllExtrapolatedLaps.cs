/*
 * Handles a client request that empties the model's extrapolated-lap store. Result is set to true
 * only after Clear returns. If Clear throws, the exception is logged as a warning and Result is
 * not assigned.
 */
using Atom.Network;
using Atom.Network.Rpc;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtClearAllExtrapolatedLaps : MvpClientRequestTask<LorroRixModel, WcfMsgClearAllExtrapolatedLaps>
    {
        public CrtClearAllExtrapolatedLaps(WcfMsgClearAllExtrapolatedLaps msg) :
            base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                this.Mdl.LapExtrapolatedManager.Clear();
                Msg.Result=true;
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
