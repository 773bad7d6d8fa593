/*
 * Fetches every event from the session service and returns them as an array in the message result.
 */
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Linq;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtGetAllEvents : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, WcfMsgGetAllEvents>
    {
        public CrtGetAllEvents(WcfMsgGetAllEvents msg)
              : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                var result = Mdl.SrvEventSession.GetAllEvents();

                // A null answer from the service becomes an empty array, so the caller never gets
                // a null result on success.
                Msg.Result = result?.ToArray() ?? new Event[0];
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
