/*
 * Stores the stint messages of the currently selected session from the server's reply in the stint
 * message manager. It then broadcasts, with no payload, that all stint messages are set. Messages
 * for other sessions are dropped. A null message or list returns early without notifying;
 * exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using System.Collections.Generic;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllStintMessages : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllStintMessages>
    {
        public SrtGetAllStintMessages(WcfMsgGetAllStintMessages msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<StintMessage> stintMsgList = Msg.Result;
                    if (stintMsgList == null)
                        return;

                    foreach (var stintMsg in stintMsgList)
                    {
                        // An empty list, or one with no items for the current session, still
                        // produces the broadcast.
                        if (stintMsg.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.StintMsgManager.SetStintMessage(stintMsg);
                        }
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_STINTMESSAGES_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
