/*
 * Stores the lap times for the currently selected session from the server's reply in the lap time
 * manager. It also records retirement for cars whose lap time is marked retired with a positive
 * retirement lap number. After the loop it broadcasts the full received list, including entries
 * for other sessions. Null inputs return early; exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllLapTimes : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllLapTimes>
    {
        public SrtGetAllLapTimes(WcfMsgGetAllLapTimes msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var lapTimeList = Msg.Result;
                    if (lapTimeList == null)
                        return;

                    foreach (var lapTime in lapTimeList)
                    {
                        //Check SessionId
                        if (lapTime.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.LapTimeManager.SetLapTime(lapTime);
                            // Retirement is recorded only when IsRetiredLapNumber is above zero. A
                            // retired flag with lap number 0 stores the lap time but not the
                            // retirement.
                            if (lapTime.IsRetired && lapTime.IsRetiredLapNumber > 0)
                                Mdl.SrvTimes.SetIsRetiredCarManager(lapTime.CarId, lapTime.IsRetiredLapNumber);
                        }
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_LAPTIMES_SET, lapTimeList);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
