/*
 * Resets the client when the server reports a database switch made by another instance. It resets
 * the context selector, clears the stored current session and event ids to 0, and sends
 * DatabaseChanging with no payload. A switch tagged with this client's own InstanceID is ignored
 * here.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDatabaseChanging : MvpServerResultTask<LorroRixClientModel, WcfMsgDatabaseChanging>
    {
        public SrtDatabaseChanging(WcfMsgDatabaseChanging msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null &&
                    Msg.Result.InstanceId != Mdl.InstanceID)
                {
                    Mdl.Logger.Info("Database changed to " + Msg.Result.NewDabatabase);

                    Mdl.SrvContextSelector.ResetContext(true);

                    var conf = Mdl.ConfigServerManager.GetConfig();
                    conf.CurrentSessionId = 0;
                    conf.CurrentEventId = 0;
                    // The config is written back only after both ids have been zeroed, so the
                    // stored copy holds both cleared values.
                    Mdl.ConfigServerManager.SetConfig(conf, false);
                    
                    Mdl.SendMvpMsg(LorroRixMsgType.DatabaseChanging, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + ": Catch Exception, message = " + e.Message);
            }
        }
    }
}
