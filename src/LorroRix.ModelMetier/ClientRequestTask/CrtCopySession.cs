/*
 * Handles a client request to copy one session through the event-session service. The result
 * carries the copied session, its data-stream configuration, its track, the requesting instance id
 * and the copiedFrom text the service returns. Exceptions are logged as warnings with the class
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
    public class CrtCopySession : MvpClientRequestTask<LorroRixModel, WcfMsgCopySession>
    {
        public CrtCopySession(WcfMsgCopySession msg) :
            base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                (Session sessionCopied, DataStreamConfig dataStreamConfig, Track track) = this.Mdl.SrvEventSession.CopySession(Msg.Arg.SessionId, out string copiedFrom);
                // When the copy is null, Result is left unassigned, so the data-stream
                // configuration and track are also dropped.
                if (sessionCopied != null)
                {
                    Msg.Result = new WcfMsgCopySession.Results(sessionCopied, dataStreamConfig, track, Msg.Arg.InstanceId, copiedFrom);
                }
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
