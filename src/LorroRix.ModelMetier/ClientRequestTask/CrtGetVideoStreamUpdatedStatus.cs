/*
 * Answers an updated video stream status request with a reply whose two values are both null,
 * without calling any model service. The catch only logs a warning with the class name and
 * message.
 */
using Atom.Media;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtGetVideoStreamUpdatedStatus(WcfMsgGetVideoStreamUpdatedStatus msg) : MvpClientRequestTask<LorroRixModel, WcfMsgGetVideoStreamUpdatedStatus>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                Msg.Result = new WcfMsgGetVideoStreamUpdatedStatus.Results(null, null);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
