/*
 * Stores every result line from the server's reply in the result line manager, with no session
 * filter. It then broadcasts one notification, with no payload, that all result lines are set. A
 * null message or list ends the task with no broadcast; exceptions are caught and logged as
 * warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System.Collections.Generic;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllResultLines : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllResultLines>
    {
        public SrtGetAllResultLines(WcfMsgGetAllResultLines msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<ResultLine> resLinesDbList = Msg.Result;
                    if (resLinesDbList == null)
                        return;

                    foreach (var resLine in resLinesDbList)
                    {
                        // An exception on any line stops the loop and skips the broadcast.
                        Mdl.ResultLineManager.SetResultLine(resLine);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_RESULTLINES_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
