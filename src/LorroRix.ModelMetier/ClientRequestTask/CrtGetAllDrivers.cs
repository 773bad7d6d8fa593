/*
 * Fetches all drivers from the car and driver service, with the request argument passed unchanged,
 * and stores the answer as the result; exceptions are logged and leave the result unset.
 */
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtGetAllDrivers : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, WcfMsgGetAllDrivers>
    {
        public CrtGetAllDrivers(WcfMsgGetAllDrivers msg)
              : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                Msg.Result = Mdl.SrvCarDriver.GetAllDrivers(Msg.Arg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
