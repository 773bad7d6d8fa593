/*
 * Applies a server's answer to an in/out-time deletion request to the client model. An error for
 * this client instance is logged, shown as a GUI notification and forwarded in the
 * in-out-times-deleted message. Otherwise each listed id is removed through the in/out manager
 * before that message is sent once. Exceptions are logged as warnings.
 */
using System;
using Atom;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData.WcfMessages;
using Atom.Network.Rpc;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteInOutTimes : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteInOutTimes>
    {
        public SrtDeleteInOutTimes(WcfMsgDeleteInOutTimes msg) : base(msg)
        {
        }
        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    // The failure path runs only when ErrorMsg is non-empty and InstanceId equals
                    // this model's. Any other result goes on to the deletion loop.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notification = new NotificationItem()
                        {
                            NotificationSource = NotificationItem.Src_ClientModel,
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            Title = LorroRixResources.UserCommunication_Ttl_DelInOutOnServError,
                        };

                        //NewNotification
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_SHOWNEWNOTIFICATIONINGUI, notification);

                        //InOutTimesDeleted (unsuccessfull)
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_INOUTTIMESDELETED, Msg.Result);

                        return;
                    }

                    long[] inOutTimes = Msg.Result.InOutTimes;

                    // A null or empty InOutTimes ends the task with no deletion and no message.
                    // Ids {3, 3} call DeleteInOutTime twice with 3 and then send one message.
                    if (!EnumerableTools.IsNullOrEmpty(inOutTimes))
                    {
                        foreach (long inOutId in inOutTimes)
                        {
                            // First delete the inOut in the Manager
                            Mdl.InOutManager.DeleteInOutTime(inOutId);
                        }

                        //InOutTimesDeleted
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_INOUTTIMESDELETED, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Ids removed before the exception stay removed, and no deleted message follows.
                Mdl.Logger.Warn(this.GetType().Name + Resources.ServerResultTask_Warn_ResultWarning + ex.Message);
            }
        }
    }
}
