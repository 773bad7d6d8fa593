/*
 * Deletes the requested classes through the class service and stores the outcome in the message
 * Result, logging any exception as a warning instead.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask;

public class CrtDeleteClass : MvpClientRequestTask<LorroRixModel, WcfMsgDeleteClass>
{
    public CrtDeleteClass(WcfMsgDeleteClass msg) : base(msg) { }

    protected override void ExecuteTask()
    {
        try
        {
            // The list reaches the service without an emptiness check, and the service's error
            // text is passed back in both branches.
            if (Mdl.SrvClass.DeleteClass(Msg.Arg.ClassList, out var error))
            {
                Msg.Result = new(Msg.Arg.ClassList, Msg.Arg.InstanceId, error);
            }
            else
            {
                Msg.Result = new(null, Msg.Arg.InstanceId, error);
            }
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
