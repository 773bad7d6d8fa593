/*
 * Handles a server result about replayer logs. Unlike the other result tasks, an error tagged with
 * this instance's id does not end the task: it is logged and raised as an error notification, and
 * processing continues. Every non-null result is then forwarded in a received message and followed
 * by an info-level notification that carries the replayer status. Exceptions are logged as
 * warnings and swallowed.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetReplayerLogs : MvpServerResultTask<LorroRixClientModel, WcfMsgSetReplayerLogs>
    {
        #region CONSTRUCTORS

        public SrtSetReplayerLogs(WcfMsgSetReplayerLogs msg) : base(msg)
        { }

        #endregion
        #region METHODS

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg is not null) && (Msg.Result is not null))
                {
                    // Errors from other instances are neither logged nor shown, but the steps
                    // below still run for them.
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
                                Title = "ReplayerLogs Error"
                            };

                        // No return follows, so a result with an error still reaches the received
                        // message and the status notification.
                        Mdl.SendMvpMsg("ErrorNotificationReceived", notif);
                    }

                    // Sent for every non-null result, with or without an error.
                    Mdl.SendMvpMsg("SwmSetSrvResultsReplayerLogsReceived", Msg.Result);
                    NotificationItem info =
                        new()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Info,
                            Message =  "New Replayer Status : " + Msg.Result.Status,
                            NotificationSource = "RceCTRLClient",
                            Title = "ReplayerLogs Status"
                        };

                    // The info notification reuses the error-notification message name; only its
                    // Level of Info marks it as a status update.
                    Mdl.SendMvpMsg("ErrorNotificationReceived", info);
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
