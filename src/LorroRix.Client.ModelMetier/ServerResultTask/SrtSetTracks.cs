/*
 * Handles a server reply carrying tracks on the client. An error for this client instance is
 * logged and shown as an error notification. Otherwise, tracks that are default or whose ParentId
 * equals the current event are stored in the track manager, and a rebuilt result holding only
 * those tracks is broadcast on the DataTrack channel. A null or empty track list is forwarded
 * unchanged, but only when the reply belongs to this instance. Exceptions are logged as warnings.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using WcfMessages = LorroRix.ObjectData.WcfMessages;

using System;
using System.Collections.Generic;
using System.Linq;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    /// <summary>
    /// Serveur result task 'SrtSetTracks'.
    /// </summary>
    public class SrtSetTracks : MvpServerResultTask<LorroRixClientModel, WcfMessages.WcfMsgSetTracks>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SrtSetTracks"/> class.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        public SrtSetTracks(WcfMessages.WcfMsgSetTracks msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Traitement du message 'WcfMsgSetTracks' coté client.
        /// </summary>
        public override void ExecuteTask()
        {

            try
            {
                if ((this.Msg != null) && (this.Msg.Result != null))
                {
                    // Test si le serveur répond en erreur
                    if (!string.IsNullOrEmpty(this.Msg.Result.ErrorMsg) &&
                        (this.Mdl.InstanceID == this.Msg.Result.InstanceId))
                    {
                        this.Mdl.Logger.Error(this.Msg.Result.ErrorMsg);

                        // Affichage du message d'erreur 
                        NotificationItem notification = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = this.Msg.Result.ErrorMsg,
                            NotificationSource = "Serveur",
                            Title = "Erreur avec le serveur",
                        };

                        this.Mdl.SendMvpMsg(LorroRixClientModel.MsgDataNotification, notification);

                        return;
                    }

                    // Collects the kept tracks so that the broadcast result matches exactly what
                    // the track manager received.
                    Track[] tracks = this.Msg.Result.Tracks;
                    var filteredTracks = new List<Track>();

                    // When the array has entries, a reply from another instance is still filtered
                    // and broadcast. Its InstanceId and ErrorMsg are copied into the rebuilt
                    // result.
                    if (!tracks.IsNullOrEmpty())
                    {
                        // Mise à jour du TrackManager
                        foreach (var t in tracks)
                        {
                            // Null entries are dropped, and a default track passes whatever its
                            // parent. Example: with current event E, a track with ParentId E and a
                            // default track of another event are kept, while a non-default track
                            // of another event is dropped.
                            bool isMatch = (t != null) && (t.IsDefault || (t.ParentId == this.Mdl.SrvContextSelector.CurrentEventId));

                            if (isMatch)
                            {
                                filteredTracks.Add(t);
                                this.Mdl.TrackManager.SetTrack(t);
                            }
                        }

                        // On recrée le message avec la liste filtrée avant de notifier le tableau de bord
                        this.Mdl.SendMvpMsg(LorroRixClientModel.DataTrack, new WcfMessages.WcfMsgSetTracks.Results(filteredTracks.ToArray(), this.Msg.Result.InstanceId, this.Msg.Result.ErrorMsg));
                    }
                    else if (tracks.IsNullOrEmpty() && this.Mdl.InstanceID == this.Msg.Result.InstanceId)
                    {
                        // An empty list from another instance is ignored, so only this client's
                        // own empty reply reaches the dashboard.
                        this.Mdl.SendMvpMsg(LorroRixClientModel.DataTrack, this.Msg.Result);
                    }
                }
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + " - " + e.Message);
            }
        }
    }
}
