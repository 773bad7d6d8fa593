using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    /// <summary>
    /// Serveur result task 'SrtStartAudioStreamAnalysis'.
    /// </summary>
    public class SrtStartAudioStreamAnalysis : MvpServerResultTask<LorroRixClientModel, WcfMsgStartAudioStreamAnalysis>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SrtStartAudioStreamAnalysis"/> class.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        public SrtStartAudioStreamAnalysis(WcfMsgStartAudioStreamAnalysis msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Traitement du message 'WcfMsgStartAudioStreamAnalysis' coté client.
        /// </summary>
        public override void ExecuteTask()
        {
            try
            {
                // The null-conditional chain makes a missing message or result a no-op; success
                // produces no notification and nothing is sent to the dashboard.
                if (!string.IsNullOrEmpty(this.Msg?.Result?.ErrorMsg))
                {
                    this.Mdl.Logger.Warn(this.Msg.Result.ErrorMsg);
                }
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + " - " + e.Message);
            }
        }
    }
}
