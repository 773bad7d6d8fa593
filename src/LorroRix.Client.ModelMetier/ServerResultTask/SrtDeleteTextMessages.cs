/*
 * Applies a server's text-message deletion result to the client model. When the result holds an
 * error for this instance, it is logged, turned into an error notification and followed by the end
 * message. Otherwise each id in TextMessages is deleted through the text message manager, and the
 * end message is sent once. Any exception is caught and logged.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteTextMessages : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteTextMessages>
    {
        public override void ExecuteTask()
        {
            try
            {
                if ((Msg != null) && (Msg.Result != null))
                {
                    // An error carrying a different instance id does not take this path and is
                    // processed as a normal id list.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && (Mdl.InstanceID == Msg.Result.InstanceId))
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);
                        NotificationItem nI = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = $"{typeof(LorroRixClientModel)}",
                            Title = WcfMsgDeleteTextMessages.Title
                        };
                        Mdl.SendMvpMsg(LorroRixClientModel.DisplayNotification, nI);
                        Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteTextMessages, Msg.Result);
                    }
                    else
                    {
                        long[] nIds = Msg.Result.TextMessages;
                        // Nothing is deleted or announced when the array is null or empty.
                        if (!nIds.IsNullOrEmpty())
                        {
                            foreach (long item in nIds)
                            {
                                Mdl.TextMsgManager.DeleteTextMessage(item);
                            }
                            Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteTextMessages, Msg.Result);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A throw inside the loop leaves earlier ids deleted, skips the rest and
                // suppresses the end message.
                Mdl.Logger.Warn($"{GetType().Name}: " + e.Message);
            }
        }

        public SrtDeleteTextMessages(WcfMsgDeleteTextMessages msg) : base(msg)
        {
        }
    }
}
