/*
 * Routes a data stream status reply. A non-empty error text is logged and also raised to the user
 * as a warning notification. The status is then forwarded even when an error was reported.
 * Replayer-log sessions go out as replayer-log results, and all other statuses go out as a plain
 * data stream status. A null message or result does nothing.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetDataStreamStatus : MvpServerResultTask<LorroRixClientModel, WcfMsgGetDataStreamStatus>
    {
        public SrtGetDataStreamStatus(WcfMsgGetDataStreamStatus msg) : base(msg) { }


        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg))
                    {
                        Mdl.Logger.Warn(Msg.Result.ErrorMsg);

                        // The notification is stamped with local time from DateTime.Now, tagged
                        // with a fixed source string, and titled Data Stream.
                        var notification = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Warn,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = "LorroRixClientModel",
                            Title = "Data Stream"
                        };

                        Mdl.SendMvpMsg(MvpMessages.Events.OnUserNotificationEvent, notification);
                    }


                    // For replayer-log sessions, the status is repackaged into the results type of
                    // the set-replayer-logs message. It is built from this instance's id, the
                    // error text, the log status, the session id and the replay-with-timing-server
                    // flag. Otherwise the status object is sent unchanged.
                    if (Msg.Result.IsReplayerLogsSession)
                    {
                        Mdl.SendMvpMsg(LorroRixMvpMessages.Action.SetReplayerLogsResults,
                            new WcfMsgSetReplayerLogs.Results(Mdl.InstanceID, Msg.Result.ErrorMsg,
                                Msg.Result.ReplayerLogStatus, Msg.Result.SessionId, Msg.Result.IsReplayWithTimingServer));
                    }
                    else
                    {
                        Mdl.SendMvpMsg(LorroRixMvpMessages.Action.OnGetDataStreamStatus, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
