/*
 * Stores each car from the server's all-cars reply in the car manager, then broadcasts one
 * notification with no payload so views can react. A null message or null list ends the task
 * without a broadcast, and exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System.Collections.Generic;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllCars : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllCars>
    {
        public SrtGetAllCars(WcfMsgGetAllCars msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<Car> carList = Msg.Result;
                    if (carList == null)
                        return;

                    foreach (var car in carList)
                    {
                        Mdl.CarManager.SetCar(car);
                    }
                    // Sent once after the whole loop, so listeners see the manager after every car
                    // is applied.
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_CARS_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
