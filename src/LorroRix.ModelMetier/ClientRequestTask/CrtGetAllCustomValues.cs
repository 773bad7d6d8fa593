/*
 * Returns the custom values for either an event or a session, chosen from the ids in the request.
 */
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtGetAllCustomValues : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, WcfMsgGetAllCustomValues>
    {
        public CrtGetAllCustomValues(WcfMsgGetAllCustomValues msg)
              : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                // The event lookup runs only when no session id is set, and any positive session
                // id wins; for example, EventId 5 with SessionId 3 reads by session. If neither id
                // is positive, no result is set.
                if (Msg.Arg.EventId > 0 && Msg.Arg.SessionId <= 0)
                {
                    Msg.Result = Mdl.SrvCustomFieldValue.GetAllCustomValuesByEvent(Msg.Arg.EventId);
                }
                else if (Msg.Arg.SessionId > 0)
                {
                    Msg.Result = Mdl.SrvCustomFieldValue.GetAllCustomValuesBySession(Msg.Arg.SessionId);
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
