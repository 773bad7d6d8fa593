/*
 * Passes the whole request argument to the media-record service and stores its answer as the
 * result; exceptions are logged as warnings and leave Msg.Result unassigned.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllMediaRecordInfos : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllMediaRecordInfos>
{
    public CrtGetAllMediaRecordInfos(WcfMsgGetAllMediaRecordInfos msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvMediaRecord.GetAllMediaRecordInfos(Msg.Arg);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
