/*
 * Applies the server's reply to an event copy on the client. An error addressed to this client
 * instance is logged, shown as a notification and ends the task. Otherwise the returned track and
 * event are stored in the model's managers and announced, TrackUpdated first and then
 * EventUpdated. Exceptions are logged as warnings, not rethrown.
 */
using System;
using Atom.Network.Rpc;
using Atom.Mvp;
using Atom.Core;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtCopyEvent : MvpServerResultTask<LorroRixClientModel, WcfMsgCopyEvent>
    {

        public SrtCopyEvent(WcfMsgCopyEvent msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg != null) && (Msg.Result != null))
                {
                    // An error whose InstanceId belongs to another client is not reported here and
                    // falls through, so its track and event, if present, are still applied.
                    if(!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID== Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem item = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = "LorroRix Client",
                            Title = "Error loading event"
                        };
                        
                        Mdl.SendMvpMsg(RmMessages.DisplayNotification, item);
                        return;
                    }

                    Track track = Msg.Result.Track;
                    // The track is applied only when it is a default track or its ParentId equals
                    // the currently selected event's id; any other track is skipped without
                    // notice.
                    if ((track != null) && ((track.IsDefault) || (track.ParentId == Mdl.SrvContextSelector.CurrentEventId)))
                    {
                        Mdl.TrackManager.SetTrack(track);
                        Mdl.SendMvpMsg(RmMessages.TrackUpdated, track);
                    }
                    
                    LorroRix.ObjectData.Event eve = Msg.Result.Event;
                    if (eve != null)
                    {
                        Mdl.EventManager.SetEvent(eve);
                        // EventUpdated receives a WcfMsgSetEvent.Results built from this reply's
                        // event, track, instance id and error message. The three fields this reply
                        // does not carry are passed as null, 0 and null.
                        Mdl.SendMvpMsg(RmMessages.EventUpdated, new WcfMsgSetEvent.Results(Msg.Result.Event,Msg.Result.Track, null, 0, null,Msg.Result.InstanceId,Msg.Result.ErrorMsg));
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + "Failed to copy event : " + ex.Message);
            }

        }
    }
}
