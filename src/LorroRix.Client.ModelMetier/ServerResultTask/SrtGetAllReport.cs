/*
 * Runs when a get-all-report server reply arrives: it reads the reply's result only when a message
 * is present, and any exception becomes a warning log entry.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllReport : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllReport>
    {
        public SrtGetAllReport(WcfMsgGetAllReport msg) : base(msg) { }


        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var reps = Msg.Result;
                }
            }
            catch (Exception ex)
            {
                // The log line starts with the concrete class name, so it shows which reply task
                // failed.
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
