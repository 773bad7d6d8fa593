/*
 * Applies a server's answer to an intermediate-time deletion request to the client model. An error
 * belonging to this client instance is logged, raised as a GUI notification and echoed in the
 * inter-times-deleted message. Otherwise every listed id is deleted through the inter manager,
 * after which that message is sent once. Any exception becomes a logged warning.
 */
using System;
using Atom;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData.WcfMessages;
using Atom.Network.Rpc;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteInterTimes : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteInterTimes>
    {
        public SrtDeleteInterTimes(WcfMsgDeleteInterTimes msg) : base(msg)
        {
        }
        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    // A non-empty error from a different instance does not stop processing; the
                    // ids in that result are still deleted below.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notification = new NotificationItem()
                        {
                            NotificationSource = NotificationItem.Src_ClientModel,
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            Title = LorroRixResources.UserCommunication_Ttl_DelInterOnServError,
                        };

                        //NewNotification
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_SHOWNEWNOTIFICATIONINGUI, notification);

                        //InterTimesDeleted (unsuccessfull)
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_INTERTIMESDELETED, Msg.Result);

                        return;
                    }

                    long[] interTimes = Msg.Result.InterTimes;

                    // With no ids, nothing is deleted and no message is sent. For ids {10, 12},
                    // DeleteInterTime runs for 10, then for 12, followed by a single message.
                    if (!EnumerableTools.IsNullOrEmpty(interTimes))
                    {
                        foreach (long interrId in interTimes)
                        {
                            // First delete the inter in the Manager
                            Mdl.InterManager.DeleteInterTime(interrId);
                        }

                        //InterTimesDeleted
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_INTERTIMESDELETED, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Deletions done before the exception are kept, and no deleted message is sent.
                Mdl.Logger.Warn(this.GetType().Name + Resources.ServerResultTask_Warn_ResultWarning + ex.Message);
            }
        }
    }
}
