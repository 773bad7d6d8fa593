/*
 * Stores the race results of the currently selected session from the server's reply in the race
 * result manager. It then broadcasts, with no payload, that all race results are set. Results for
 * other sessions are skipped. A null message or list returns without a broadcast. Exceptions are
 * caught and logged as warnings with the type name.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System.Collections.Generic;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllRaceResults : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllRaceResults>
    {
        public SrtGetAllRaceResults(WcfMsgGetAllRaceResults msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<RaceResult> raceResultList = Msg.Result;
                    if (raceResultList == null)
                        return;

                    foreach (var raceResult in raceResultList)
                    {
                        // Only the session id decides; nothing else in the result is checked
                        // before it is stored.
                        if (raceResult.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.RaceResultManager.SetRaceResult(raceResult);
                        }
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_RACERESULTS_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
