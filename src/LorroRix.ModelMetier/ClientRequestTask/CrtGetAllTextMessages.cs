namespace LorroRix.ModelMetier.ClientRequestTask;

/// <summary>
/// Returns text messages, passing the request argument straight to the service.
/// </summary>
public class CrtGetAllTextMessages : MvpClientRequestTask<LorroRixModel, WcfMsgGetAllTextMessages>
{
    public CrtGetAllTextMessages(WcfMsgGetAllTextMessages msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            Msg.Result = Mdl.SrvTextMessage.GetAllTextMessages(Msg.Arg);
        }
        catch (Exception ex)
        {
            // A failure leaves Result unassigned and is only logged as a warning.
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
