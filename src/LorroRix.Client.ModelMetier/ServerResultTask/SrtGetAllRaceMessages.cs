/*
 * Stores the race messages of the currently selected session from the server's reply in the race
 * message manager. It then broadcasts, with no payload, that all race messages are set. Messages
 * for other sessions are dropped. A null message or list returns early without notifying.
 * Exceptions are caught and logged as warnings with the type name.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System.Collections.Generic;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllRaceMessages : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllRaceMessages>
    {
        public SrtGetAllRaceMessages(WcfMsgGetAllRaceMessages msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<RaceMessage> raceMsgList = Msg.Result;
                    if (raceMsgList == null)
                        return;

                    foreach (var raceMessage in raceMsgList)
                    {
                        // The broadcast still follows when every message belonged to another
                        // session and nothing was stored.
                        if (raceMessage.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.RaceMsgManager.SetRaceMessage(raceMessage);
                        }
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_RACEMESSAGES_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
