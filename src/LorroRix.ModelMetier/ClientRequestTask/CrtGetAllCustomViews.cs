/*
 * Fetches all custom views from the custom view service, passing the request argument through and
 * storing the answer as the result; an exception is logged as a warning instead of propagating.
 */
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtGetAllCustomViews : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, WcfMsgGetAllCustomViews>
    {
        public CrtGetAllCustomViews(WcfMsgGetAllCustomViews msg)
              : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                Msg.Result = Mdl.SrvCustomView.GetAllCustomViews(Msg.Arg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
