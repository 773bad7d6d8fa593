/*
 * Saves custom views through the custom view service. The reply holds the saved views as an array,
 * the request's instance id and an error message.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetCustomViews(WcfMsgSetCustomViews msg) : MvpClientRequestTask<LorroRixModel, WcfMsgSetCustomViews>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                string? errorMessage = null;

                var views = Mdl.SrvCustomView.SetCustomViews(Msg.Arg.Views, out errorMessage);

                // When SetCustomViews returns null and its out text is null or empty, a fixed
                // message takes its place. The reply therefore explains a missing view list.
                if (views is null && string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Unable to set view(s).";
                }

                Msg.Result = new WcfMsgSetCustomViews.Results(views?.ToArray(), Msg.Arg.InstanceId, errorMessage);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
