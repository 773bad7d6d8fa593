/*
 * Applies a server's track-deletion result to the client model, removing each returned track id
 * and announcing the end of the deletion. It differs from the other list deletions in one case. An
 * empty or null id list still yields the end message when the result carries this model's instance
 * id, while the same empty result from another instance is ignored.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteTracks : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteTracks>
    {
        public override void ExecuteTask()
        {
            try
            {
                if ((Msg != null) && (Msg.Result != null))
                {
                    // A non-empty error plus a matching instance id is the only way into the error
                    // path.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && (Mdl.InstanceID == Msg.Result.InstanceId))
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);
                        NotificationItem nI = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = $"{typeof(LorroRixClientModel)}",
                            Title = WcfMsgDeleteTracks.Title
                        };
                        Mdl.SendMvpMsg(LorroRixClientModel.DisplayNotification, nI);
                        Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteTracks, Msg.Result);
                    }
                    else
                    {
                        var tids = Msg.Result.TrackIds;
                        if (!tids.IsNullOrEmpty())
                        {
                            foreach (long item in tids)
                            {
                                Mdl.TrackManager.DeleteTrack(item);
                            }
                            // Sent once after all listed tracks have been deleted, for results
                            // from any instance.
                            Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteTracks, Msg.Result);
                        }
                        else if (tids.IsNullOrEmpty() && (Mdl.InstanceID == Msg.Result.InstanceId))
                        {
                            Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteTracks, Msg.Result);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn($"{GetType().Name}: " + e.Message);
            }
        }

        public SrtDeleteTracks(WcfMsgDeleteTracks msg) : base(msg)
        {
        }
    }
}
