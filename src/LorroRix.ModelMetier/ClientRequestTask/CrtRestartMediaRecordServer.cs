/*
 * Restarts the media record server through the video stream service. The reply carries only the
 * error text, which is read from the Result of what RestartServer returns. If the call throws, no
 * Result is assigned and a warning is logged.
 */
using Atom.Media;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtRestartMediaRecordServer(WcfMsgRestartMediaRecordServer msg) : MvpClientRequestTask<LorroRixModel, WcfMsgRestartMediaRecordServer>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                string errors = Mdl.SrvVideoStream.RestartServer().Result;
                Msg.Result = new WcfMsgRestartMediaRecordServer.Results(errors);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
