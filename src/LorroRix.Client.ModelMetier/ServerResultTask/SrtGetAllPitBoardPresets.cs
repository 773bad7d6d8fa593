/*
 * Loads each pit board preset returned by the server into the preset manager through SetPreset,
 * then broadcasts one notification, with no payload, that all presets are set. No session filter
 * applies. A null message or result ends the task with no broadcast. Any exception is logged as a
 * warning with the type name.
 */
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;

using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllPitBoardPresets : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllPitBoardPresets>
    {
        public SrtGetAllPitBoardPresets(WcfMsgGetAllPitBoardPresets msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<PitBoardPreset> result = Msg.Result;
                    if (result == null)
                        return;

                    foreach (var preset in result)
                    {
                        // An exception here abandons the remaining presets and the broadcast.
                        Mdl.PitBoardPresetManager.SetPreset(preset);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_PIT_BOARD_PRESETS_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
