/*
 * Stores each session from a get-all-sessions server reply in the model's session manager, then
 * announces OnGetAllSessions to presenters with a null payload. A null result list ends the task
 * early, and no message is sent.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask;

public class SrtGetAllSessions : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllSessions>
{
    public SrtGetAllSessions(WcfMsgGetAllSessions msg) : base(msg) { }


    public override void ExecuteTask()
    {
        try
        {
            if (Msg != null)
            {
                var result = Msg.Result;
                if (result == null) return;
                foreach (var r in result)
                {
                    // Sessions are handed over one at a time, in the order the server listed them.
                    Mdl.SessionManager.SetSession(r);
                }

                Mdl.SendMvpMsg("OnGetAllSessions", null);
            }
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
        }
    }
}
