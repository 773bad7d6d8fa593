/*
 * Handles a server result carrying race messages. When the result holds an error tagged with this
 * instance's id, the error is logged, raised as an error notification, and the task stops.
 * Otherwise each race message for the session currently selected in SrvContextSelector is stored
 * through RaceMsgManager. The whole result is then forwarded in one message. Any exception is
 * logged as a warning and swallowed.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetRaceMessages : MvpServerResultTask<LorroRixClientModel, WcfMsgSetRaceMessages>
    {
        #region CONSTRUCTORS

        public SrtSetRaceMessages(WcfMsgSetRaceMessages msg) : base(msg)
        { }

        #endregion
        #region METHODS

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg is not null) && (Msg.Result is not null))
                {
                    // Both conditions must hold: an error from another instance does not return,
                    // so its messages are still processed.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notif =
                            new()
                            {
                                Date = DateTime.Now,
                                Level = NotificationItem.NotificationLevel.Error,
                                Message = Msg.Result.ErrorMsg,
                                NotificationSource = "RceCTRLClient",
                                Title = "RaceMessages Error"
                            };
                        Mdl.SendMvpMsg("ErrorNotificationReceived", notif);

                        return;
                    }

                    RaceMessage[] rms = Msg.Result.RaceMessages;
                    // A null or empty array skips both the storing and the received message.
                    if (!rms.IsNullOrEmpty())
                    {
                        foreach (RaceMessage rm in rms)
                        {
                            // Messages for other sessions are skipped; with current session 3, a
                            // batch for sessions 3, 4 and 3 stores two messages.
                            if (rm.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                            {
                                Mdl.RaceMsgManager.SetRaceMessage(rm);
                            }
                        }
                        // Sent once per batch after storing, even when every message belonged to
                        // another session.
                        Mdl.SendMvpMsg("SwmSetSrvResultsRaceMessagesReceived", Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(this.GetType().Name + " : " + ex.Message);
            }
        }

        #endregion
    }
}
