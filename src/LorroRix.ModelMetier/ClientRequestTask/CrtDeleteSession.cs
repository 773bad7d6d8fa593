/*
 * Deletes an event session by id through the session service and replies with the id on success,
 * or -1 and a fixed error text otherwise.
 */
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDeleteSession : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, WcfMsgDeleteSession>
    {
        public CrtDeleteSession(WcfMsgDeleteSession msg)
              : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                var success = false;

                // Ids of zero or below are never sent to the service and are reported as a
                // failure; for example, SessionId 0 gives -1 and the error text.
                if (Msg.Arg.SessionId > 0)
                {
                    success = Mdl.SrvEventSession.DeleteSession(Msg.Arg.SessionId);
                }

                var sessionId = success ? Msg.Arg.SessionId : -1L;
                var message = !success ? "Unable to delete the session. Check server logs." : null;

                Msg.Result = new WcfMsgDeleteSession.Results(sessionId, Msg.Arg.InstanceId, message);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
