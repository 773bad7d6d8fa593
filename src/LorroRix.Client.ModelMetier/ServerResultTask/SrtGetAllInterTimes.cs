/*
 * Stores intermediate times from the server's reply for the current session. Loop times are
 * handled in one of two ways, depending on the session's data stream configuration. Non-loop times
 * go one by one to the inter manager, and so do loop times when loop timing is not absolute. When
 * loop timing is absolute, loop times are grouped by car, then lap number, then time type, and
 * handed over in one SetLoopTime call after the loop. A broadcast then announces that all inter
 * times are set; exceptions are logged as warnings.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;
using LorroRix.StaticData;
using System.Collections.Generic;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllInterTimes : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllInterTimes>
    {
        public SrtGetAllInterTimes(WcfMsgGetAllInterTimes msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var inters = Msg.Result;
                    if (inters == null)
                        return;

                    // The session id is captured once, so the filter and the absolute-loop check
                    // use the same session throughout.
                    long sessionId = Mdl.SrvContextSelector.CurrentSessionId;
                    // Nesting is car id, then lap number, then InterTime keyed and ordered by
                    // TimeType.
                    var loopTimeDico = new Dictionary<long, Dictionary<int, SortedList<TimeType, InterTime>>>();
                    bool isAbsoluteLoopTime = Mdl.DataStreamConfigManager.IsAbsoluteLoopTime(sessionId);

                    foreach (var inter in inters)
                    {
                        if (inter.SessionId == sessionId)
                        {
                            // Example: with absolute loop time, an inter for car 7, lap 3 and time
                            // type X is stored at loopTimeDico[7][3][X].
                            if (inter.IsLoop) //IsLoop
                            {
                                if (isAbsoluteLoopTime) //Absolute
                                {
                                    long carId = inter.CarId;
                                    int lapNumber = inter.LapNumber;

                                    // Car and lap buckets are created the first time a car or lap
                                    // appears.
                                    if (!loopTimeDico.TryGetValue(carId, out var lapDic))
                                    {
                                        lapDic = new Dictionary<int, SortedList<TimeType, InterTime>>();
                                        loopTimeDico.Add(carId, lapDic);
                                    }
                                    if (!lapDic.TryGetValue(lapNumber, out var loopTimeDic))
                                    {
                                        loopTimeDic = new SortedList<TimeType, InterTime>();
                                        lapDic.Add(lapNumber, loopTimeDic);
                                    }
                                    // SortedList.Add throws on a duplicate key. Two loop times
                                    // with the same car, lap and time type therefore end the task
                                    // in the catch, and SetLoopTime and the broadcast are skipped.
                                    loopTimeDic.Add(inter.TimeType, inter);
                                }
                                else //Not absolute
                                {
                                    Mdl.InterManager.SetInterTime(inter);
                                }
                            }
                            else //Is not loop
                            {
                                Mdl.InterManager.SetInterTime(inter);
                            }
                        }
                    }

                    // Skipped when no loop times arrived for the session, so the manager is never
                    // called with an empty dictionary.
                    if (isAbsoluteLoopTime && loopTimeDico.Count > 0)
                    {
                        Mdl.InterManager.SetLoopTime(sessionId, loopTimeDico);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_INTERTIMES_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
