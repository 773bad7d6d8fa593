/*
 * Keeps only the stints of the currently selected session from the server's reply and stores each
 * in the stint manager. It then broadcasts, with no payload, that all stints are set. A null
 * message or list returns without a broadcast. Exceptions are caught and logged as warnings with
 * the type name.
 */
using System;
using Atom.Network.Rpc;
using System.Collections.Generic;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllStints : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllStints>
    {
        public SrtGetAllStints(WcfMsgGetAllStints msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<Stint> stintList = Msg.Result;
                    if (stintList == null)
                        return;

                    foreach (var stint in stintList)
                    {
                        // Stints for other sessions are discarded here and not stored anywhere.
                        if (stint.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.StintManager.SetStint(stint);
                        }
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_STINTS_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
