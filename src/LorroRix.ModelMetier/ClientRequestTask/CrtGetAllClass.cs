/*
 * Fetches all classes from the class service, with the request argument passed through unchanged,
 * and stores the answer as the result; an exception is logged and leaves the result unset.
 */
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtGetAllClass : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, WcfMsgGetAllClass>
    {
        public CrtGetAllClass(WcfMsgGetAllClass msg)
              : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                Msg.Result = Mdl.SrvClass.GetAllClass(Msg.Arg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
