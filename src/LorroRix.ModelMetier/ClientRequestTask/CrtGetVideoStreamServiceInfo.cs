/*
 * Asks the video-stream service for its service info and returns it together with any error text
 * the service provides; exceptions are logged as warnings and swallowed.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetVideoStreamServiceInfo : MvpClientRequestTask<LorroRixModel, WcfMsgGetVideoStreamServiceInfo>
{
    public CrtGetVideoStreamServiceInfo(WcfMsgGetVideoStreamServiceInfo msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            // The out errMsg is kept beside data in the result, so the client gets both even when
            // data is null.
            VideoStreamServiceInfo? data = Mdl.SrvVideoStream.GetServiceInfo(out string? errMsg);
            Msg.Result = new WcfMsgGetVideoStreamServiceInfo.Results(data, errMsg);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
