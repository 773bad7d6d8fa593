/*
 * Handles a server result carrying speed acs. An error tagged with this client's instance id is
 * logged, raised as an error notification, and stops the task. Otherwise each entry whose session
 * matches the session currently selected in SrvContextSelector is stored through SpeedAcManager.
 * One message then carries the whole result to listeners. Any exception is logged as a warning and
 * swallowed.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetSpeedAcs : MvpServerResultTask<LorroRixClientModel, WcfMsgSetSpeedAcs>
    {
        #region CONSTRUCTORS

        public SrtSetSpeedAcs(WcfMsgSetSpeedAcs msg) : base(msg)
        { }

        #endregion

        #region METHODS

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg is not null) && (Msg.Result is not null))
                {
                    // Errors from other instances do not return, so their entries below are still
                    // processed.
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
                                Title = "SpeedAc SetError"
                            };
                        Mdl.SendMvpMsg("ErrorNotificationReceived", notif);

                        return;
                    }

                    SpeedAc[] sas = Msg.Result.SpeedAcs;
                    // A null or empty array skips both the store loop and the received message.
                    if (!sas.IsNullOrEmpty())
                    {
                        foreach (SpeedAc sa in sas)
                        {
                            // Entries for other sessions are ignored; with current session 5,
                            // entries for sessions 5, 6 and 5 store two.
                            if (sa.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                            {
                                Mdl.SpeedAcManager.SetSpeedAc(sa);
                            }
                        }
                        // Sent once after the loop with the whole result, even when no entry
                        // matched the current session.
                        Mdl.SendMvpMsg("SwmSetSrvResultsSpeedAcsReceived", Msg.Result);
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
