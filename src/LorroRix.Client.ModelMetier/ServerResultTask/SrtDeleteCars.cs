/*
 * Applies the server's reply to a car deletion. For each returned car id, the car is removed from
 * the car manager along with its drivers, in/out times, SpeedAc entries, inter times, lap times
 * and custom values. An error reply from this client's own instance is shown as a notification,
 * and the result is still forwarded. Exceptions are logged and swallowed.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteCars : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteCars>
    {
        public SrtDeleteCars(WcfMsgDeleteCars msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem error = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = "Data Server",
                            Title = "Car(s) cannot be deleted"
                        };

                        Mdl.SendMvpMsg(LorroRixMsgType.NotificationItem, error);

                        // The result is forwarded on the error path too, so the
                        // WcfMsgDeleteCarsResult handlers run whether or not the deletion
                        // succeeded.
                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteCarsResult, Msg.Result);

                        return;
                    }

                    var carIds = Msg.Result.CarIds;
                    // A null or empty id list skips both the removal and the result message.
                    if (!carIds.IsNullOrEmpty())
                    {
                        foreach (var carId in carIds)
                        {
                            // Each car's dependent entries are cleared in the same pass, so no
                            // driver, timing or custom value entry is left under a removed car id.
                            Mdl.CarManager.DeleteCar(carId);
                            Mdl.DrvManager.DeleteDriverByCar(carId);
                            Mdl.InOutManager.DeleteInOutTimeByCar(carId);
                            Mdl.SpeedAcManager.DeleteSpeedAcByCar(carId);
                            Mdl.InterManager.DeleteInterTimeByCar(carId);
                            Mdl.LapTimeManager.DeleteLapTimeByCar(carId);
                            Mdl.CustomValueManager.DeleteAllCustomValueByCar(carId);
                        }

                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteCarsResult, Msg.Result);
                    }
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + ": Catch Exception, message = " + e.Message);
            }
        }
    }
}
