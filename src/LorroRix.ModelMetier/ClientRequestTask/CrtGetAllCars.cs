/*
 * Fetches all cars from the car and driver service, passing the request argument straight through,
 * and stores the service's answer as the result; exceptions are only logged.
 */
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtGetAllCars : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, WcfMsgGetAllCars>
    {
        public CrtGetAllCars(WcfMsgGetAllCars msg)
              : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                Msg.Result = Mdl.SrvCarDriver.GetAllCars(Msg.Arg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
