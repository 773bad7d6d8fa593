/*
 * Applies a server's session-deletion result by clearing what the client model's managers keep for
 * that session id and removing the session itself. An error addressed to this instance is logged,
 * shown and followed by the end message. On success, nine manager calls run in a fixed order
 * inside one try block, so a throw in any of them skips the rest and the end message.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteSession : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteSession>
    {

        #region Methods

        #region Public

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg != null) && (Msg.Result != null))
                {
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && (Mdl.InstanceID == Msg.Result.InstanceId))
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);
                        NotificationItem nI = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = $"{typeof(LorroRixClientModel)}",
                            Title = WcfMsgDeleteSession.Title
                        };
                        Mdl.SendMvpMsg(LorroRixClientModel.DisplayNotification, nI);
                        Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteSession, Msg.Result);
                    }
                    else
                    {
                        long sid = Msg.Result.SessionId;
                        // Zero or negative session ids do nothing and send no end message.
                        if (sid > 0)
                        {
                            // Data stream configs, race messages, race items, in-out times,
                            // SpeedAc entries, inter times and lap times are removed before
                            // SessionManager.DeleteSession; custom values are removed after it.
                            Mdl.DataStreamConfigManager.DeleteDataStreamConfig(sid);
                            Mdl.RaceMsgManager.DeleteRaceMessageBySession(sid);
                            Mdl.RaceItemManager.DeleteRaceItemBySession(sid);
                            Mdl.InOutManager.DeleteInOutTimeBySession(sid);
                            Mdl.SpeedAcManager.DeleteSpeedAcBySession(sid);
                            Mdl.InterManager.DeleteInterTimeBySession(sid);
                            Mdl.LapTimeManager.DeleteLapTimeBySession(sid);
                            Mdl.SessionManager.DeleteSession(sid);
                            Mdl.CustomValueManager.DeleteAllCustomValueBySession(sid);
                            // Sent only after all nine deletions have returned.
                            Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteSession, Msg.Result);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn($"{GetType().Name}: " + e.Message);
            }
        }

        #endregion

        #endregion

        #region Constructors

        public SrtDeleteSession(WcfMsgDeleteSession msg) : base(msg)
        {
        }
        #endregion
    }
}
