/*
 * Asks the video-stream service for sequences of the requested streams and returns them together
 * with any error text it reports; exceptions are only logged as warnings.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetVideoStreamSequences : MvpClientRequestTask<LorroRixModel, WcfMsgGetVideoStreamSequences>
{
    public CrtGetVideoStreamSequences(WcfMsgGetVideoStreamSequences msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            // errMsg is carried in the result beside data, so the client receives the service's
            // error text with whatever data came back.
            List<VideoStreamSequence>? data = Mdl.SrvVideoStream.GetSequences(Msg.Arg.VideoStreams, out string? errMsg);
            Msg.Result = new WcfMsgGetVideoStreamSequences.Results(data, errMsg);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
