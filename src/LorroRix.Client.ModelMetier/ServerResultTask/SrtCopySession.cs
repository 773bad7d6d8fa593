/*
 * Applies the server's reply to a session copy request to the client model and passes each applied
 * part on to the MVP layer. An error reply becomes a user notification only when it carries this
 * client's InstanceID. Otherwise the track, the session and the data stream config in the reply
 * are each stored in their manager and announced, in that order, and any part that is null is
 * skipped. Any exception is logged as a warning and swallowed, so the steps after the one that
 * failed do not run.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtCopySession : MvpServerResultTask<LorroRixClientModel, WcfMsgCopySession>
    {
        public SrtCopySession(WcfMsgCopySession msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                // A missing message or result ends the task with no effect.
                if (Msg != null && Msg.Result != null)
                {
                    // An error tagged with another instance does not return here, so the non-null
                    // parts of that reply are still applied below.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem error = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = "Data Server",
                            Title = "Session cannot be duplicated"
                        };

                        Mdl.SendMvpMsg(LorroRixMsgType.NotificationItem, error);
                        // No session or config result message follows an error; the notification
                        // is the only message sent.
                        return;
                    }

                    var track = Msg.Result.SessionTrack;
                    if (track != null)
                    {
                        Mdl.TrackManager.SetTrack(track);
                        Mdl.SendMvpMsg(LorroRixMsgType.CurrentDisplayedEvent, track);
                    }

                    var session = Msg.Result.Session;
                    if (session != null)
                    {
                        Mdl.SessionManager.SetSession(session);
                        // The copied session is announced with the message type and result shape
                        // of a set-session reply, built from the same reply fields.
                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgSetSessionResult, new WcfMsgSetSession.Results(Msg.Result.Session, Msg.Result.InstanceId, Msg.Result.SessionTrack, 0, Msg.Result.ErrorMsg));
                    }

                    var dataStreamSetting = Msg.Result.SessionConfig;
                    if (dataStreamSetting != null)
                    {
                        Mdl.SrvDataStream.SetDataStreamConfig(dataStreamSetting);
                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgSetDataStreamConfigResult, new WcfMsgSetDataStreamConfig.Results(dataStreamSetting, Msg.Result.InstanceId, Msg.Result.ErrorMsg));
                    }
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + ": Catch Exception, message = " + e.Message);
            }
        }
    }
}
