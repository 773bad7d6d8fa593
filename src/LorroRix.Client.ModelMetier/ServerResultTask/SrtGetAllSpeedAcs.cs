/*
 * Loads speed-ac records from a server reply into the model's speed-ac manager and then announces
 * OnGetAllSpeedAcs. It keeps only the records whose session id equals the session currently chosen
 * in the model's context selector. A null list returns early, and no message is sent.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllSpeedAcs : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllSpeedAcs>
    {
        public SrtGetAllSpeedAcs(WcfMsgGetAllSpeedAcs msg) : base(msg) { }


        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var speedacs = Msg.Result;
                    if (speedacs == null) return;
                    foreach (var s in speedacs)
                    {
                        // Records from other sessions are skipped, not stored. The message below
                        // is still sent when no record matched, for example when every record
                        // belongs to another session.
                        if (s.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.SpeedAcManager.SetSpeedAc(s);
                        }
                    }

                    Mdl.SendMvpMsg("OnGetAllSpeedAcs", null);
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
