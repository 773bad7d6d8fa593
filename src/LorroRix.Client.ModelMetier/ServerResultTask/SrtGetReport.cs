/*
 * Handles a single-report server reply: the result is read only when a message exists, and any
 * exception is turned into a warning log line.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetReport : MvpServerResultTask<LorroRixClientModel, WcfMsgGetReport>
    {
        public SrtGetReport(WcfMsgGetReport msg) : base(msg) { }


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
                // The warning text is the class name followed by the exception message.
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
