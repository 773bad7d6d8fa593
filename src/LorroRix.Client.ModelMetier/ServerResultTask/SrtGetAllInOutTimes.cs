/*
 * Takes the in/out times from the server's reply and stores only those for the currently selected
 * session in the in/out manager. It then broadcasts, with no payload, that all in/out times are
 * set. Times for other sessions are dropped. A null message or list returns early with no
 * broadcast; exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllInOutTimes : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllInOutTimes>
    {
        public SrtGetAllInOutTimes(WcfMsgGetAllInOutTimes msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var inOutList = Msg.Result;
                    if (inOutList == null)
                        return;

                    foreach (var inOut in inOutList)
                    {
                        // CurrentSessionId is read again for each item rather than captured once
                        // before the loop.
                        if (inOut.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.InOutManager.SetInOutTime(inOut);
                        }
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_INOUTTIMES_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
