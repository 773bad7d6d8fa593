namespace LorroRix.ModelMetier.ClientRequestTask;

/// <summary>
/// Returns speed trap times for one id, whose meaning is chosen by IsSessionId.
/// </summary>
public class CrtGetAllSpeedAcs : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllSpeedAcs>
{
    public CrtGetAllSpeedAcs(WcfMsgGetAllSpeedAcs msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvTimes.GetAllSpeedAcs(Msg.Arg.Id, Msg.Arg.IsSessionId);
        }
        catch (Exception ex)
        {
            // A failure leaves Result unassigned and is only logged as a warning.
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
