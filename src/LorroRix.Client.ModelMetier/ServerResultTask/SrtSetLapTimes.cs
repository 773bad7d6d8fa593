/*
 * Applies a server reply of lap times for the current session to the lap-time manager and then
 * broadcasts the full result. When the reply is flagged as a retired-status update, each stored
 * lap also updates the retired-car state. The car ids are gathered into retired and not-retired
 * lists, each sent as its own message before the lap-time broadcast. Errors for this client
 * instance become a notification instead, and exceptions are logged as warnings.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetLapTimes : MvpServerResultTask<LorroRixClientModel, WcfMsgSetLapTimes>
    {
        public SrtSetLapTimes(WcfMsgSetLapTimes msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg is not null && Msg.Result is not null)
                {
                    // An error from another instance falls through, and its laps are still
                    // applied.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem ni = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = StaticNotifType.Server,
                            Title = StaticServerResultTask.ResultTitleLapTimes
                        };
                        Mdl.SendMvpMsg(CstRC.MPV_NEW_NOTIF, ni);

                        return;
                    }

                    LapTime[] lts = Msg.Result.LapTimes;
                    if (!lts.IsNullOrEmpty())
                    {
                        if (Msg.Result.IsRetiredUpdate)
                        {
                            List<long> listRetired = new List<long>();
                            List<long> listNotRetired = new List<long>();

                            // IsRetiredCarManager only the latest Retired status
                            foreach (LapTime t in lts.OrderBy(x => x.IsRetiredLapNumber))
                            {
                                if (t.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                                {
                                    Mdl.LapTimeManager.SetLapTime(t);
                                    // The ascending order on IsRetiredLapNumber makes higher
                                    // retired lap numbers arrive last. For example, a car with
                                    // entries 0 and 5 gets calls with 0 and then 5.
                                    Mdl.SrvTimes.SetIsRetiredCarManager(t.CarId, t.IsRetiredLapNumber);

                                    // A positive IsRetiredLapNumber puts the car in the retired
                                    // list, and zero or less puts it in the not-retired list. A
                                    // car with several laps can land in both lists, and once per
                                    // lap in the same list.
                                    if (t.IsRetiredLapNumber > 0)
                                    {
                                        listRetired.Add(t.CarId);
                                    }
                                    else
                                    {
                                        listNotRetired.Add(t.CarId);
                                    }
                                }
                            }

                            if (listRetired.Count > 0)
                            {
                                Mdl.SendMvpMsg(CstRC.MPV_SET_MVP_CAR_RETIRED, listRetired);
                            }

                            if (listNotRetired.Count > 0)
                            {
                                Mdl.SendMvpMsg(CstRC.MPV_SET_MVP_CAR_NOT_RETIRED, listNotRetired);
                            }
                        }
                        else
                        {
                            // Normal updates keep the server order and touch no retired state.
                            foreach (LapTime t in lts)
                            {
                                if (t.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                                {
                                    Mdl.LapTimeManager.SetLapTime(t);
                                }
                            }
                        }

                        // Sent in both branches with the unfiltered result, so laps from other
                        // sessions reach listeners even though they were not stored.
                        Mdl.SendMvpMsg(CstRC.MPV_SET_LAP_TIMES, Msg.Result);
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
