/*
 * Applies a server's answer to a pit-board preset deletion request to the client model. An error
 * for this client instance is logged, shown as a GUI notification and passed on in the
 * pit-board-presets-deleted message. Otherwise each preset id in the result is deleted through the
 * pit-board preset manager, and that message is sent once afterwards. Exceptions are caught and
 * logged as warnings.
 */
using System;
using Atom;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData.WcfMessages;
using Atom.Network.Rpc;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeletePitBoardPresets : MvpServerResultTask<LorroRixClientModel, WcfMsgDeletePitBoardPresets>
    {

        public SrtDeletePitBoardPresets(WcfMsgDeletePitBoardPresets msg) : base(msg)
        {
        }
        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    // Only an error matching this model's InstanceId takes the failure path. Other
                    // results, including errors from other instances, continue to the deletion
                    // loop.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notification = new NotificationItem()
                        {
                            NotificationSource = NotificationItem.Src_ClientModel,
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            Title = LorroRixResources.UserCommunication_Ttl_DelPitBoardPresetsOnServError,
                        };

                        //NewNotification
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_SHOWNEWNOTIFICATIONINGUI, notification);
                        //PitBoardPresetsDeleted (unsuccessfull)
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_PITBOARDPRESETSDELETED, Msg.Result);

                        return;
                    }

                    // A null or empty PresetIds array deletes nothing and sends no message. For
                    // ids {2, 6}, preset 2 and then preset 6 are deleted, followed by one message.
                    long[] presetIds = Msg.Result.PresetIds;
                    // Get the result
                    if (!EnumerableTools.IsNullOrEmpty(presetIds))
                    {
                        foreach (long driverId in presetIds)
                        {
                            // First delete the preset in the Manager
                            Mdl.PitBoardPresetManager.DeletePreset(driverId);
                        }

                        //PitBoardPresetsDeleted
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_PITBOARDPRESETSDELETED, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Presets deleted before the exception remain deleted, and no deleted message is
                // sent.
                Mdl.Logger.Warn(this.GetType().Name + Resources.ServerResultTask_Warn_ResultWarning + ex.Message);
            }
        }
    }
}
