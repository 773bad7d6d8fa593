/*
 * Loads the tracks from the server's reply into the track manager together with each track's
 * layouts, which are fetched from the message by track id. It then broadcasts, with no payload,
 * that all tracks are set. A null message or list returns without notifying; exceptions are logged
 * as warnings.
 */
using System;
using Atom.Network.Rpc;
using System.Collections.Generic;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllTracks : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllTracks>
    {
        public SrtGetAllTracks(WcfMsgGetAllTracks msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var tksMgr = Mdl.TrackManager;
                    IEnumerable<LorroRix.ObjectData.Track> trkList = Msg.Result;
                    if (trkList == null)
                        return;

                    foreach (var track in trkList)
                    {
                        tksMgr.SetTrack(track);
                        // When GetLayouts returns null, only the track itself is stored.
                        var layoutList = Msg.GetLayouts(track.Id);
                        if (layoutList != null)
                            foreach (var layout in layoutList)
                            {
                                // A layout already linked to this track is stored as it is. A
                                // layout with no parent is stored as a new Track built from the
                                // layout and this track's id. A layout whose ParentId names
                                // another track is skipped.
                                if (layout.ParentId == track.Id)
                                    tksMgr.SetTrack(layout);
                                else if (layout.ParentId == null)
                                    //in progress
                                    tksMgr.SetTrack(new Track(layout, track.Id));
                            }
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_TRACK_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
