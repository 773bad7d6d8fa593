/*
 * Saves a list of classes through the class service. The reply holds the saved classes as an
 * array, the instance id, the service's error text, and the LocalClassColorChanged flag passed
 * back unchanged. Here a null result gets no fallback message.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetClass(WcfMsgSetClass msg) : MvpClientRequestTask<LorroRixModel, WcfMsgSetClass>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                var carClasss = Mdl.SrvClass.SetClass(Msg.Arg.ClassList, out var errorMessage);

                Msg.Result = new WcfMsgSetClass.Results(carClasss?.ToArray(), Msg.Arg.InstanceId, errorMessage, Msg.Arg.LocalClassColorChanged);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
