/*
 * Forwards the server's lap times for a car and session straight to the views as the broadcast
 * payload, without storing them in any manager. A null message or result sends nothing; exceptions
 * are logged as warnings.
 */
using System;
using Atom.Network.Rpc;

using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllLapTimesByCarAndSession : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllLapTimesByCarAndSession>
    {
        public SrtGetAllLapTimesByCarAndSession(WcfMsgGetAllLapTimesByCarAndSession msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    // The result is passed on unfiltered; it is not checked against the current
                    // session here.
                    var result = Msg.Result;
                    if (result == null)
                        return;

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_LAPTIMES_BY_CAR_AND_SESSION_SET, result);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
