namespace LorroRix.ModelMetier.ClientRequestTask
{
    using System.Linq;
    using Atom.Core;
    using Atom.Network.Rpc;
    using ObjectData;
    using ObjectData.WcfMessages;
    using LorroRix.StaticData;

    /// <summary>
    /// Define the set tracks client request task.
    /// </summary>
    public class CrtSetTracks : MvpClientRequestTask<LorroRixModel, WcfMsgSetTracks>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrtSetTracks"/> class.
        /// </summary>
        /// <param name="msg">The set tracks.</param>
        public CrtSetTracks(WcfMsgSetTracks msg)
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
                System.Collections.Generic.IEnumerable<ObjectData.Track>? setTracks = null;
                string errorMessage = null;

                // Null tracks skip the service call and return a null list with no error.
                if (this.Msg.Arg.Tracks != null)
                {
                    // Try to set tracks.
                    setTracks = this.Mdl.SrvTrack.SetTracks(this.Msg.Arg.Tracks, out System.Collections.Generic.IEnumerable<long>? trackIdsConnected);

                    // SetTracks gives no error text, so a null result is the only failure signal
                    // and gets a fixed message.
                    if (setTracks == null)
                    {
                        errorMessage = "Unable to set the track list.";
                    }
                    else if (!EnumerableTools.IsNullOrEmpty(trackIdsConnected))
                    {
                        // Set the cars pit position of the connected tracks.
                        this.SubTasks.Add(new CrtSetCarsPitPositionSubTask(new WcfMsgSetCarsPitPositionSubTask(new WcfMsgSetCarsPitPositionSubTask.Arguments(trackIdsConnected?.ToArray()))));
                    }
                }

                // Create the result.
                this.Msg.Result = new WcfMsgSetTracks.Results(setTracks?.ToArray(), this.Msg.Arg.InstanceId, errorMessage);
            }
            catch (System.Exception ex)
            {
                // If anything throws, including queuing the sub-task, Result stays unset and only
                // a warning is logged.
                this.Mdl.Logger.Warn($"{this.GetType().Name}: {ex.Message}");
            }
        }

        #endregion Method
    }
}
