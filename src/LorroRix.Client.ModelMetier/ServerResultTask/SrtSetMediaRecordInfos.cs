/*
 * Handles a server result carrying media record infos. If the result holds an error tagged with
 * this client's instance id, the error is logged and raised as an error notification, and the task
 * ends there. Otherwise each record whose session matches the session currently selected in
 * SrvContextSelector is stored through MediaRecordInfoManager. One message then tells listeners
 * that the batch arrived. Exceptions are logged as warnings and not rethrown.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetMediaRecordInfos : MvpServerResultTask<LorroRixClientModel, WcfMsgSetMediaRecordInfos>
    {
        #region CONSTRUCTORS

        public SrtSetMediaRecordInfos(WcfMsgSetMediaRecordInfos msg) : base(msg)
        { }

        #endregion

        #region METHODS

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg is not null) && (Msg.Result is not null))
                {
                    // An error tagged with another instance's id does not stop processing, so the
                    // records below are still applied.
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
                                Title = "Error"
                            };
                        Mdl.SendMvpMsg("ErrorNotificationReceived", notif);

                        return;
                    }

                    MediaRecordInfo[] medias = Msg.Result.MediaRecordInfos;
                    // A null or empty array skips both the store calls and the received message.
                    if (!medias.IsNullOrEmpty())
                    {
                        foreach (MediaRecordInfo mrec in medias)
                        {
                            // Records for other sessions are dropped; with current session 7, a
                            // batch with sessions 7, 7, 8 stores two records.
                            if (mrec.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                            {
                                Mdl.MediaRecordInfoManager.SetMediaRecordInfo(mrec);
                            }
                        }
                        // Sent once per batch with the whole result, even when no record matched
                        // the current session.
                        Mdl.SendMvpMsg("SwmSetSrvResultsMediaRecordInfoReceived", Msg.Result);
                    }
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
