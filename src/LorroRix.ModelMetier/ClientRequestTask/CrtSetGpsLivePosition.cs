/*
 * Passes a client's latitude and longitude to the GPS live-position service to be saved. This task
 * sets no message result. An exception is logged as a warning.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetGpsLivePosition : MvpClientRequestTask<LorroRixModel, WcfMsgSetGpsLivePosition>
    {
        public CrtSetGpsLivePosition(WcfMsgSetGpsLivePosition msg) : base(msg)
        {

        }

        protected override void ExecuteTask()
        {
            try
            {
                this.Mdl.SrvGpsLivePosition.SaveGpsPosition(
                    this.Msg.Arg.Latitude,
                    this.Msg.Arg.Longitude
                    );
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
