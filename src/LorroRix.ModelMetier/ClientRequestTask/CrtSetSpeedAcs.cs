namespace LorroRix.ModelMetier.ClientRequestTask
{
    using System.Linq;
    using Atom.Network.Rpc;
    using ObjectData.WcfMessages;

    /// <summary>
    /// Define the set speeds client request task.
    /// </summary>
    public class CrtSetSpeedAcs : MvpClientRequestTask<LorroRixModel, WcfMsgSetSpeedAcs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrtSetSpeedAcs"/> instance.
        /// </summary>
        /// <param name="msg">The set speeds message.</param>
        public CrtSetSpeedAcs(WcfMsgSetSpeedAcs msg)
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
                // Try to set speed.
                System.Collections.Generic.IEnumerable<ObjectData.SpeedAc> speedAcs =
                    this.Mdl.SrvTimes.SetSpeedAcs(this.Msg.Arg.SpeedAcs, out string errorMessage);

                // A null list with no error text gets a generic message, so the client never
                // receives an empty answer without explanation.
                if (speedAcs == null && string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Unable to set the speed(s).";
                }

                // Create the result.
                this.Msg.Result = new WcfMsgSetSpeedAcs.Results(speedAcs?.ToArray(), this.Msg.Arg.InstanceId, errorMessage);
            }
            catch (System.Exception ex)
            {
                // On exception Result stays unset; the failure appears only in the log.
                this.Mdl.Logger.Warn($"{this.GetType().Name}: {ex.Message}");
            }
        }

        #endregion Method
    }
}
