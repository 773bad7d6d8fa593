/*
 * Handles a client request to copy an event, with or without its sessions, through the
 * event-session service. The result carries the copied event, its track, the requesting instance
 * id and the copiedFrom text the service returns. Exceptions are logged as warnings with the class
 * name.
 */
using Atom.Core;
using Atom.Network;
using Atom.Network.Rpc;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtCopyEvent : MvpClientRequestTask<LorroRixModel, WcfMsgCopyEvent>
    {
        public CrtCopyEvent(WcfMsgCopyEvent msg) :
            base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                (Event eventCopied, Track track) = this.Mdl.SrvEventSession.CopyEvent(Msg.Arg.EventId, Msg.Arg.WithSessions, out string copiedFrom);
                // When the copy is null, Result is left unassigned rather than filled with an
                // empty result.
                if (eventCopied != null)
                {
                    Msg.Result = new WcfMsgCopyEvent.Results(eventCopied, track, Msg.Arg.InstanceId, copiedFrom);
                }
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
