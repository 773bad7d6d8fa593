/*
 * Forwards a video stream service info reply to presenters. A non-empty error text is first logged
 * and raised as a warning notification titled Video Stream. The info is then published as
 * OnVideoStreamServiceInfo whether or not an error was present. A null message or result does
 * nothing.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask;

public class SrtGetVideoStreamServiceInfo : MvpServerResultTask<LorroRixClientModel, WcfMsgGetVideoStreamServiceInfo>
{
    public SrtGetVideoStreamServiceInfo(WcfMsgGetVideoStreamServiceInfo msg) : base(msg) { }

    public override void ExecuteTask()
    {
        try
        {
            if (Msg != null && Msg.Result != null)
            {
                if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg))
                {
                    Mdl.Logger.Warn(Msg.Result.ErrorMsg);

                    // Date comes from local time via DateTime.Now, and the source is a fixed model
                    // name string, not the class name.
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

                // This is sent after any error notification, with the full result including
                // ErrorMsg, so listeners see the error field as well.
                Mdl.SendMvpMsg(LorroRixMvpMessages.Action.OnVideoStreamServiceInfo, Msg.Result);
            }
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
        }
    }
}
