/*
 * Handles a server result carrying pit board presets. An error tagged with this instance's id is
 * logged, raised as an error notification, and ends the task. Otherwise every preset in the result
 * is passed to PitBoardPresetManager, and a single message is sent with the whole result. Unlike
 * the race-data handlers, presets are not filtered by the current session. Exceptions are logged
 * as warnings and swallowed.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetPitBoardPresets : MvpServerResultTask<LorroRixClientModel, WcfMsgSetPitBoardPresets>
    {
        #region CONSTRUCTORS

        public SrtSetPitBoardPresets(WcfMsgSetPitBoardPresets msg) : base(msg)
        { }

        #endregion

        #region METHODS

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg is not null) && (Msg.Result is not null))
                {
                    // An error tagged with another instance's id falls through, so the presets are
                    // still stored.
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
                                Title = "PitBoardPresets Error"
                            };
                        Mdl.SendMvpMsg("ErrorNotificationReceived", notif);

                        return;
                    }

                    PitBoardPreset[] presets = Msg.Result.Presets;
                    // A null or empty preset array produces neither store calls nor the received
                    // message.
                    if (!presets.IsNullOrEmpty())
                    {
                        foreach (PitBoardPreset ssi in presets)
                        {
                            // Every preset is stored, whatever session is currently selected.
                            Mdl.PitBoardPresetManager.SetPreset(ssi);
                        }
                        // Sent after the loop, so listeners are notified only once the manager
                        // holds the whole batch.
                        Mdl.SendMvpMsg("SwmSetSrvResultsPitBoardPresetsReceived", Msg.Result);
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
