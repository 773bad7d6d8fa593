/*
 * Loads each session from the server's reply into the session manager and also hands it to the
 * model's race info. It then broadcasts, with no payload, that all sessions are set. A null
 * message or list ends the task without a broadcast; exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using System.Collections.Generic;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllSessions : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllSessions>
    {
        public SrtGetAllSessions(WcfMsgGetAllSessions msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<Session> result = Msg.Result;
                    if (result == null)
                        return;

                    foreach (var session in result)
                    {
                        // Each session goes to both the session manager and RaceInfo.SetSessionId
                        // in the same pass, before the next session is handled.
                        Mdl.SessionManager.SetSession(session);
                        Mdl.RaceInfo.SetSessionId(session);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_SESSION_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
