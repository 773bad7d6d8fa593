/*
 * Receives the server's application version reply and, when a version is present, broadcasts a
 * notification with no payload; nothing is stored in the model here. A null message or result
 * sends nothing, and exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAppVersion : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAppVersion>
    {
        public SrtGetAppVersion(WcfMsgGetAppVersion msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var appVersion = Msg.Result;
                    // A null version ends the task before the broadcast.
                    if (appVersion == null)
                        return;

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_APP_VERSION_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
