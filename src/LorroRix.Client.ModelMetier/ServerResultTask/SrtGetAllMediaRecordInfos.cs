/*
 * Keeps the media record infos from the server's reply that belong to the currently selected
 * session and stores each in the media record info manager. It then broadcasts, with no payload,
 * that all are set. Records for other sessions are dropped. A null message or list returns with no
 * broadcast; exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllMediaRecordInfos : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllMediaRecordInfos>
    {
        public SrtGetAllMediaRecordInfos(WcfMsgGetAllMediaRecordInfos msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var recordInfoList = Msg.Result;
                    if (recordInfoList == null)
                        return;

                    foreach (var recordInfo in recordInfoList)
                    {
                        // The broadcast is still sent when no record matched the session.
                        if (recordInfo.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.MediaRecordInfoManager.SetMediaRecordInfo(recordInfo);
                        }
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_MEDIA_RECORD_INFO_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
