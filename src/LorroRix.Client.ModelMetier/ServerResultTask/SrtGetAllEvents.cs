/*
 * Loads the events from the server's reply into the event manager and broadcasts one notification
 * once all are stored. Every event is kept, with no filter on the current selection. A null
 * message or result exits without notifying; exceptions are logged as warnings.
 */
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;

using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllEvents : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllEvents>
    {
        public SrtGetAllEvents(WcfMsgGetAllEvents msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<Event> result = Msg.Result;
                    if (result == null)
                        return;

                    foreach (var evt in result)
                    {
                        // The catch surrounds the whole loop, so if SetEvent throws, the remaining
                        // events are skipped and no broadcast is sent.
                        Mdl.EventManager.SetEvent(evt);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_EVENT_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
