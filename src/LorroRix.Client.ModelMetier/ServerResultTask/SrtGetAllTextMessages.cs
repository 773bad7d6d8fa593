/*
 * Loads text messages from a server reply into the model's text message manager and then announces
 * OnTextMsgsLoaded. It keeps only the messages tagged with the session currently chosen in the
 * context selector. A null list stops the task before any message is sent.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllTextMessages : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllTextMessages>
    {
        public SrtGetAllTextMessages(WcfMsgGetAllTextMessages msg) : base(msg) { }


        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var msgs = Msg.Result;
                    if (msgs == null) return;
                    foreach (var m in msgs)
                    {
                        // Messages for other sessions are dropped. The loaded notice still goes
                        // out even if none matched, so listeners can get it with nothing new
                        // stored.
                        if (m.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.TextMsgManager.SetTextMessage(m);
                        }
                    }

                    Mdl.SendMvpMsg("OnTextMsgsLoaded", null);
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
