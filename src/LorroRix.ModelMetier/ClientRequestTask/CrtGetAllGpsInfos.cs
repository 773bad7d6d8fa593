/*
 * Answers a GPS-info request for the requested laps from the GPS service; any exception is only
 * logged as a warning, so Msg.Result stays unassigned on failure.
 */
namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtGetAllGpsInfos : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllGpsInfos>
{
    public CrtGetAllGpsInfos(WcfMsgGetAllGpsInfos msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            // LapIds are echoed into the result beside the data, so the reply states which laps it
            // covers.
            Msg.Result = new WcfMsgGetAllGpsInfos.Results(Msg.Arg.LapIds, Mdl.SrvGps.GetAllGpsInfos(Msg.Arg.LapIds));
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
