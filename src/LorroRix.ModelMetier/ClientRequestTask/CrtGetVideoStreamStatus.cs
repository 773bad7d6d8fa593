/*
 * Answers a video stream status request by passing the requested stream ids to the video stream
 * service and putting its status list and out error text into the reply. If anything throws, only
 * a warning is logged and no Result is assigned.
 */
using Atom.Media;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtGetVideoStreamStatus(WcfMsgGetVideoStreamStatus msg) : MvpClientRequestTask<LorroRixModel, WcfMsgGetVideoStreamStatus>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                Msg.Result = new WcfMsgGetVideoStreamStatus.Results(Mdl.SrvVideoStream.GetStatusInfos(Msg.Arg.StreamIds, out var errorMsg), errorMsg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
