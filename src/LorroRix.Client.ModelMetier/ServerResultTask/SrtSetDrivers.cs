/*
 * Applies a server reply carrying driver records to the client model. Each driver is stored
 * through the driver manager, and then a single MVP message announces the whole result to
 * listeners. A non-empty error message addressed to this client instance short-circuits that path
 * into a logged error and a server notification. Any exception is logged as a warning and is not
 * rethrown.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetDrivers : MvpServerResultTask<LorroRixClientModel, WcfMsgSetDrivers>
    {
        public SrtSetDrivers(WcfMsgSetDrivers msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg is not null && Msg.Result is not null)
                {
                    // The error path needs both a non-empty message and a matching instance id. An
                    // error tagged with another instance falls through, and its drivers, if any,
                    // are still applied.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem ni = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = StaticNotifType.Server,
                            Title = StaticServerResultTask.ResultTitle
                        };
                        Mdl.SendMvpMsg(CstRC.MPV_NEW_NOTIF, ni);

                        return;
                    }

                    Driver[] dvs = Msg.Result.Drivers;
                    // With a null or empty array, neither the driver manager nor the listeners are
                    // touched.
                    if (!dvs.IsNullOrEmpty())
                    {
                        foreach (Driver d in dvs)
                        {
                            Mdl.DrvManager.SetDriver(d);
                        }

                        // The message carries the full result once, after every driver has been
                        // stored.
                        Mdl.SendMvpMsg(CstRC.MPV_SET_DRIVERS, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + CstRC.TASK_EXEC_EXCEPTION + ex.Message);
            }
        }
    }
}
