/*
 * Applies a server's race-message deletion result to the client model. An error addressed to this
 * instance is logged, shown as a notification and followed by the end message. Otherwise each
 * returned id is removed through the race message manager, and one end message carries the result
 * to listeners. Failures are caught and logged.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteRaceMessages : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteRaceMessages>
    {
        public override void ExecuteTask()
        {
            try
            {
                if ((Msg != null) && (Msg.Result != null))
                {
                    // Both conditions are needed for the error path; a non-empty error from
                    // another instance goes to the else branch instead.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && (Mdl.InstanceID == Msg.Result.InstanceId))
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);
                        NotificationItem nI = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = $"{typeof(LorroRixClientModel)}",
                            Title = WcfMsgDeleteRaceMessages.Title
                        };
                        Mdl.SendMvpMsg(LorroRixClientModel.DisplayNotification, nI);
                        Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteRaceMessages, Msg.Result);
                    }
                    else
                    {
                        long[] nIds = Msg.Result.RaceMessages;
                        // A null or empty id array skips both the deletions and the end message.
                        if (!nIds.IsNullOrEmpty())
                        {
                            foreach (long item in nIds)
                            {
                                Mdl.RaceMsgManager.DeleteRaceMessage(item);
                            }
                            Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteRaceMessages, Msg.Result);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown. A failure midway leaves earlier deletions in place
                // and sends no end message.
                Mdl.Logger.Warn($"{GetType().Name}: " + e.Message);
            }
        }

        public SrtDeleteRaceMessages(WcfMsgDeleteRaceMessages msg) : base(msg)
        {
        }
    }
}
