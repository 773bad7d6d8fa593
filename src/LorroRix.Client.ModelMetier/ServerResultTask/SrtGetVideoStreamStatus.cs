/*
 * Publishes a video stream status reply as OnGetVideoStreamStatus. If the reply has a non-empty
 * error text, that text is first written to the log and shown to the user as a Warn-level Video
 * Stream notification. The status is still forwarded after an error. Nothing happens for a null
 * message or result.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetVideoStreamStatus : MvpServerResultTask<LorroRixClientModel, WcfMsgGetVideoStreamStatus>
    {
        public SrtGetVideoStreamStatus(WcfMsgGetVideoStreamStatus msg) : base(msg) { }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg))
                    {
                        Mdl.Logger.Warn(Msg.Result.ErrorMsg);

                        // The notification copies the error text as its message and uses the local
                        // time of handling, not a time from the server.
                        var notification = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Warn,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = "LorroRixClientModel",
                            Title = "Video Stream"
                        };

                        Mdl.SendMvpMsg(MvpMessages.Events.OnUserNotificationEvent, notification);
                    }

                    // This runs on both paths, so a status that carries an error reaches listeners
                    // right after the user notification.
                    Mdl.SendMvpMsg(LorroRixMvpMessages.Action.OnGetVideoStreamStatus, Msg.Result);
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
