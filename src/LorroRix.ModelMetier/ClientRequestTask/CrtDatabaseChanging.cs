/*
 * Answers a database-change request by logging the target database name and echoing that name and
 * the requesting instance id back as the result. Exceptions are logged as warnings with the class
 * name.
 */
using Atom.Network.Rpc;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDatabaseChanging : MvpClientRequestTask<LorroRixModel, WcfMsgDatabaseChanging>
    {
        public CrtDatabaseChanging(WcfMsgDatabaseChanging msg) :
            base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                LogInfo("Database swapping to " + Msg.Arg.NewDabatabase);
                // This method opens and closes no database; the result only carries the arguments
                // back.
                Msg.Result = new WcfMsgDatabaseChanging.Results(Msg.Arg.NewDabatabase, Msg.Arg.InstanceId);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
