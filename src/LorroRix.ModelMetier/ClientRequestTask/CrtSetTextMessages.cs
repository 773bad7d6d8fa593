namespace LorroRix.ModelMetier.ClientRequestTask
{
    using System.Linq;
    using Atom.Network.Rpc;
    using ObjectData.WcfMessages;

    /// <summary>
    /// Define the set text messages client request task.
    /// </summary>
    public class CrtSetTextMessages : MvpClientRequestTask<LorroRixModel, WcfMsgSetTextMessages>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrtSetTextMessages"/> class.
        /// </summary>
        /// <param name="msg">The set text messages.</param>
        public CrtSetTextMessages(WcfMsgSetTextMessages msg)
                    : base(msg)
        {
        }

        #region Method

        /// <summary>
        /// Executes the task.
        /// </summary>
        protected override void ExecuteTask()
        {
            try
            {
                // Try to set text messages.
                System.Collections.Generic.IEnumerable<ObjectData.TextMessage> textMessages =
                    this.Mdl.SrvTextMessage.SetTextMessages(this.Msg.Arg.TextMessages, out string errorMessage);

                // SetTextMessages may return null without an error; this supplies a text so the
                // client can tell failure from success.
                if (textMessages == null && string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Unable to set the text message(s).";
                }

                // Create the result.
                this.Msg.Result = new WcfMsgSetTextMessages.Results(textMessages?.ToArray(), this.Msg.Arg.InstanceId, errorMessage);
            }
            catch (System.Exception ex)
            {
                // Exceptions leave Result unset and are logged as warnings only.
                this.Mdl.Logger.Warn($"{this.GetType().Name}: {ex.Message}");
            }
        }

        #endregion Method
    }
}
