/*
 * Handles the server's reply to a track duplication request on the client model. If the reply has
 * an error message and is addressed to this client instance, the error is logged and turned into
 * an error notification, and processing stops. Otherwise the returned track is stored in the track
 * manager when it is a default track or belongs to the currently selected event. The track-set
 * message is broadcast in that case, or when the reply targets this instance. Exceptions are
 * logged as warnings and not propagated.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDuplicateTrack : MvpServerResultTask<LorroRixClientModel, WcfMsgDuplicateTrack>
    {
        public SrtDuplicateTrack(WcfMsgDuplicateTrack msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    // An error reported for another instance does not stop here; it falls through
                    // to the track handling below.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        var notificationMessage = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = nameof(SrtDuplicateTrack),
                            Title = "Error creating circuit"
                        };
                        Mdl.SendMvpMsg(SdMessage.SD_NOTIFICATION_ITEM, notificationMessage);
                        return;
                    }

                    var track = Msg.Result.Track;
                    // Example: if track.ParentId equals CurrentEventId, every client that receives
                    // this reply stores the track. A null track gives false.
                    bool doItForAllClients = (track != null && (track.IsDefault || track.ParentId == Mdl.SrvContextSelector.CurrentEventId));
                    if (doItForAllClients)
                        Mdl.TrackManager.SetTrack(track);
                    // A track that is not shared is still announced to the instance that asked for
                    // it. It is wrapped as a one-element set-tracks result that carries the same
                    // instance id and error text.
                    if (doItForAllClients || Mdl.InstanceID == Msg.Result.InstanceId)
                        Mdl.SendMvpMsg(SdMessage.SD_TRACK_SET, new WcfMsgSetTracks.Results(new Track[] { track }, Msg.Result.InstanceId, Msg.Result.ErrorMsg));
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
