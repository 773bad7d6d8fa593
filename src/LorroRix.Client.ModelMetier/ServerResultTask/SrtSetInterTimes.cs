/*
 * Sorts a server reply of intermediate times for the current session into sector, extra-sector,
 * speed-acceleration and loop groups. It stores them in the intermediate-time manager and sends
 * one MVP message per non-empty group. Loop times are handled in one of two ways, chosen by the
 * data stream configuration of the current session: stored one by one, or gathered per car and lap
 * and handed over in a single batch that returns the loop list to broadcast. Errors for this
 * client instance become a notification, and exceptions are logged as warnings.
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
    public class SrtSetInterTimes : MvpServerResultTask<LorroRixClientModel, WcfMsgSetInterTimes>
    {
        public SrtSetInterTimes(WcfMsgSetInterTimes msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg is not null && Msg.Result is not null)
                {
                    // An error for a different instance does not stop the times from being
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
                            Title = StaticServerResultTask.ResultTitleInterTimes
                        };
                        Mdl.SendMvpMsg(CstRC.MPV_NEW_NOTIF, ni);

                        return;
                    }

                    InterTime[] its = Msg.Result.InterTimes;
                    if (!its.IsNullOrEmpty())
                    {
                        List<InterTime> listSector = new List<InterTime>();
                        List<InterTime> listXtraSector = new List<InterTime>();
                        List<InterTime> listAcc = new List<InterTime>();
                        List<InterTime> listLoop = new List<InterTime>();
                        // Nested as car id, then lap number, then time type. The SortedList keeps
                        // each lap's loop times ordered by TimeType.
                        Dictionary<long, Dictionary<int, SortedList<TimeType, InterTime>>> dicLoopTimes = new Dictionary<long, Dictionary<int, SortedList<TimeType, InterTime>>>();
                        // Read once before the loop, so every entry in this batch follows the same
                        // loop-time mode.
                        bool isAbsoluteLoopTime = Mdl.DataStreamConfigManager.IsAbsoluteLoopTime(Mdl.SrvContextSelector.CurrentSessionId);
                        foreach (InterTime t in its)
                        {
                            if (t.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                            {
                                // Checks run in this order, so an entry flagged both as loop and
                                // sector is treated only as a loop. An entry matching none of the
                                // four flags is dropped.
                                if (t.IsLoop)
                                {
                                    if (isAbsoluteLoopTime)
                                    {
                                        long carId = t.CarId;
                                        int lapNumber = t.LapNumber;
                                        if (!dicLoopTimes.TryGetValue(carId, out Dictionary<int, SortedList<TimeType, InterTime>> dlapLoopTimes))
                                        {
                                            dlapLoopTimes = new Dictionary<int, SortedList<TimeType, InterTime>>();
                                            dicLoopTimes.Add(carId, dlapLoopTimes);
                                        }

                                        if (!dlapLoopTimes.TryGetValue(lapNumber, out SortedList<TimeType, InterTime> lapLoopTimes))
                                        {
                                            lapLoopTimes = new SortedList<TimeType, InterTime>();
                                            dlapLoopTimes.Add(lapNumber, lapLoopTimes);
                                        }

                                        // SortedList.Add throws on a duplicate key. Two loop times
                                        // with the same car, lap and TimeType therefore send
                                        // control to the catch after earlier entries were already
                                        // stored, and no group message for this batch is sent.
                                        lapLoopTimes.Add(t.TimeType, t);
                                    }
                                    else
                                    {
                                        Mdl.InterManager.SetInterTime(t);
                                        listLoop.Add(t);
                                    }
                                }
                                else if (t.IsSector)
                                {
                                    Mdl.InterManager.SetInterTime(t);
                                    listSector.Add(t);
                                }
                                else if (t.IsSpeedAcceleration)
                                {
                                    Mdl.InterManager.SetInterTime(t);
                                    listAcc.Add(t);
                                }
                                else if (t.IsXtraSectionTime)
                                {
                                    Mdl.InterManager.SetInterTime(t);
                                    listXtraSector.Add(t);
                                }
                            }
                        }

                        if (isAbsoluteLoopTime && dicLoopTimes.Count > 0)
                        {
                            // In absolute mode, listLoop is still empty here and is replaced by
                            // the list the manager returns. For example, car 12 lap 3 with two
                            // loop times goes in as one dictionary entry holding a two-item sorted
                            // list.
                            listLoop = Mdl.InterManager.SetLoopTime(Mdl.SrvContextSelector.CurrentSessionId, dicLoopTimes);
                        }

                        if (!listSector.IsNullOrEmpty())
                        {
                            // Each message wraps only its own group, keeping the original instance
                            // id and error text.
                            Mdl.SendMvpMsg(CstRC.MPV_SET_MVP_SECTOR_TIMES, new WcfMsgSetInterTimes.Results(listSector.ToArray(), Msg.Result.InstanceId, Msg.Result.ErrorMsg));
                        }

                        if (!listXtraSector.IsNullOrEmpty())
                        {
                            // Extra-section times reuse the sector message id, so listeners
                            // receive them as a second, separate sector-times batch.
                            Mdl.SendMvpMsg(CstRC.MPV_SET_MVP_SECTOR_TIMES, new WcfMsgSetInterTimes.Results(listXtraSector.ToArray(), Msg.Result.InstanceId, Msg.Result.ErrorMsg));
                        }

                        if (!listLoop.IsNullOrEmpty())
                        {
                            // Sends either the individually stored loop times or the manager's
                            // returned list, depending on the mode.
                            Mdl.SendMvpMsg(CstRC.MPV_SET_MVP_LAP_SPEED_TIMES, new WcfMsgSetInterTimes.Results(listLoop.ToArray(), Msg.Result.InstanceId, Msg.Result.ErrorMsg));
                        }

                        if (!listAcc.IsNullOrEmpty())
                        {
                            Mdl.SendMvpMsg(CstRC.MPV_SET_MVP_ACCEL_TIMES, new WcfMsgSetInterTimes.Results(listAcc.ToArray(), Msg.Result.InstanceId, Msg.Result.ErrorMsg));
                        }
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
