/*
 * Publishes an updated video stream status reply as OnGetVideoStreamUpdatedStatus. A non-empty
 * error text is logged and raised as a warning notification titled Video Stream, and then the
 * status is forwarded anyway. Any exception is logged as a warning with the class name.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask;

public class SrtGetVideoStreamUpdatedStatus : MvpServerResultTask<LorroRixClientModel, WcfMsgGetVideoStreamUpdatedStatus>
{
    public SrtGetVideoStreamUpdatedStatus(WcfMsgGetVideoStreamUpdatedStatus msg) : base(msg) { }

    public override void ExecuteTask()
    {
        try
        {
            if (Msg != null && Msg.Result != null)
            {
                if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg))
                {
                    Mdl.Logger.Warn(Msg.Result.ErrorMsg);

                    // The notification is built only for a non-empty error text. A null or empty
                    // ErrorMsg skips straight to publishing.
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

                // The full result object is the payload, so listeners can read ErrorMsg
                // themselves.
                Mdl.SendMvpMsg(LorroRixMvpMessages.Action.OnGetVideoStreamUpdatedStatus, Msg.Result);
            }
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
        }
    }
}
