/*
 * Applies a server's answer to a media-record-info deletion request to the client model. When the
 * result holds an error for this client instance, the error is logged, a GUI notification is
 * raised and the media-record-infos-deleted message carries the failed result. Otherwise each
 * listed id is deleted through the media record info manager, then that message is sent once.
 * Exceptions end up as logged warnings.
 */
using System;
using Atom;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData.WcfMessages;
using Atom.Network.Rpc;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteMediaRecordInfos : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteMediaRecordInfos>
    {
        public SrtDeleteMediaRecordInfos(WcfMsgDeleteMediaRecordInfos msg) : base(msg)
        {
        }
        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    // Both conditions must hold for the failure path. An error stamped with
                    // another instance id falls through to the deletion loop.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notification = new NotificationItem()
                        {
                            NotificationSource = NotificationItem.Src_ClientModel,
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            Title = LorroRixResources.UserCommunication_Ttl_DelMediaOnServError,
                        };

                        //NewNotification
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_SHOWNEWNOTIFICATIONINGUI, notification);

                        //MediaRecordInfosDeleted (unsuccessfull)
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_MEDIARECORDINFOSDELETED, Msg.Result);

                        return;
                    }

                    long[] mediaRecordInfos = Msg.Result.MediaRecordInfos;

                    // A null or empty id array means no deletion and no message. Ids {5, 8, 9} are
                    // deleted in that order before one message is sent.
                    if (!EnumerableTools.IsNullOrEmpty(mediaRecordInfos))
                    {
                        foreach (long mediaId in mediaRecordInfos)
                        {
                            // First delete the media record info in the Manager
                            Mdl.MediaRecordInfoManager.DeleteMediaRecordInfo(mediaId);
                        }

                        //MediaRecordInfosDeleted
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_MEDIARECORDINFOSDELETED, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Earlier deletions survive the exception, and no deleted message is sent.
                Mdl.Logger.Warn(this.GetType().Name + Resources.ServerResultTask_Warn_ResultWarning + ex.Message);
            }
        }
    }
}
