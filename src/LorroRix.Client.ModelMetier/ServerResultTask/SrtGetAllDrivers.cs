/*
 * Pushes every driver in the server's reply into the driver manager, with no filter by session or
 * event. It then broadcasts one notification, with no payload, that all drivers are set. A null
 * message or null list returns without a broadcast, and exceptions are logged as warnings.
 */
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;

using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllDrivers : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllDrivers>
    {
        public SrtGetAllDrivers(WcfMsgGetAllDrivers msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<Driver> driverList = Msg.Result;
                    if (driverList == null)
                        return;

                    foreach (var driver in driverList)
                    {
                        // The broadcast comes after the loop, so it fires once per reply and not
                        // once per driver.
                        Mdl.DrvManager.SetDriver(driver);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_DRIVERS_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
