/*
 * Reads and writes the server configuration through WCF messages and performs a full database
 * switch on the server model resolved from the kernel. AskChangeCurrentDatabase first checks for
 * Admin and not-live, then announces the switch and tells the server. It stops the RPC, web API
 * and video servers, resets the client context, and writes the new database path with zeroed
 * session and event ids into the config. It then reconnects the database and tries to reconnect
 * the client. MDL_IS_SWITCHINGDB is sent at the start and again in finally with the same Guid, so
 * listeners can pair the two messages.
 */
using System;
using System.Windows;
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.ModelMetier;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceServerConfig : Service<LorroRixClientModel>, IServiceServerConfig
    {
        #region Constructors

        public ServiceServerConfig()
        {

        }

        public IConfigServerManager ConfigMng => Mdl.ConfigServerManager;

        public void AskGetServerConfig(bool synchrone = true)
        {
            var msg = new WcfMsgGetLorroRixConfig();

            // synchrone chooses between SendWcfMsgSynchrone and SendWcfMsg; the result of either
            // call is discarded here.
            if (synchrone)
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
            else
                Mdl.SrvWcfClient.SendWcfMsg(msg);
        }

        public void AskSetServerConfig(LorroRixConfig config, bool synchrone = true)
        {
            if (config is null)
                return;

            var wcfMsgSetLorroRixConfig = new WcfMsgSetLorroRixConfig(config);

            if (synchrone)
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsgSetLorroRixConfig);
            else
                Mdl.SrvWcfClient.SendWcfMsg(wcfMsgSetLorroRixConfig);
        }

        public Result AskChangeCurrentDatabase(string databaseFilePath)
        {
            // The Guid is created before the try so the same value reaches the opening message and
            // the one in finally. The finally block also runs on the Admin and live-session early
            // returns, so the closing message is sent even when no switch began.
            var gSwitchDbTag = Guid.NewGuid();

            try
            {
                if (Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin)
                    return Result.Fail(Texts.AccesDenied);

                if (Mdl.SrvRaceTime.RaceTimeViewModel.IsLive)
                    return Result.Fail(Texts.CantChangeDB + Environment.NewLine + Texts.CurrentWeekendSession);

                using (var _ = new DatabaseSwappingScope())
                {
                    //-- Deconnexion des clients 
                    //-- et passage de la base de données sur Reset 
                    //-- Certain client pourrait se reconnecter pour les autres requete.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Sent through the WPF dispatcher with Invoke, which blocks until the
                        // UI-thread handlers have run, so listeners react before the server is
                        // told about the change.
                        SendMvpMsg(Tags.MDL_IS_SWITCHINGDB, gSwitchDbTag);
                    });
                    Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgDatabaseChanging(new WcfMsgDatabaseChanging.Arguments(databaseFilePath, Mdl.InstanceID)));


                    //-- passage du Model du serveur en mode reset
                    var mdl = MvpKernel.GetInstance().Kernel.Resolve<LorroRixModel>(ServerLabel.GetInstance().Model);
                    // Order: RPC host, web API and video stream are stopped and the context is
                    // reset, all before the database is closed and the config rewritten.
                    mdl.SrvHostRpcServer.StopRpcServer();
                    Mdl.StopWebApiServer();
                    mdl.SrvVideoStream.StopServer();
                    ResetFullContext();

                    mdl.CloseDb();
                    LorroRixConfig? cfg = mdl.ConfigMng.GetValue();
                    cfg.UrlDataBase = databaseFilePath;
                    // Zeroing the session and event ids leaves no selection pointing into the
                    // previous database once the new one is connected.
                    cfg.CurrentSessionId = 0;
                    cfg.CurrentEventId = 0;
                    mdl.ConfigMng.SetValue(cfg);
                    mdl.ConnectToDatabase();

                    // Data reload, web API restart and video server start (the last only when
                    // CamBoxEnabled) happen only if the client reconnects; otherwise the
                    // connection check below returns CantConnectServer.
                    if (Mdl.SrvWcfClient.TryReconnect())
                    {
                        Mdl.SrvContextSelector.LoadDataFromServer();
                        Mdl.StartWebApiServer();
                        if (cfg.CamBoxEnabled)
                            mdl.SrvVideoStream.StartServer();
                    }

                    if (Mdl.SrvWcfClient.IsClientConnected == false)
                        return Result.Fail(Texts.CantConnectServer);

                    return Result.Ok();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("AskChangeCurrectDatabase " + ex.Message);
                return Result.Fail(Texts.ErrorOccured);
            }
            finally
            {
                SendMvpMsg(Tags.MDL_IS_SWITCHINGDB, gSwitchDbTag); // For Desactivate Scope

                // MDL_IS_CONNECTED is sent only for Admin users, and is sent on every exit path,
                // including failures.
                if (Mdl.CurrentUserLevelPriority == MvpUserLevel.Admin)
                    SendMvpMsg(Tags.MDL_IS_CONNECTED);
            }
        }

        public void ResetFullContext()
        {
            Mdl.SrvContextSelector.ResetContext(false);
            // 0l is a long zero, so handlers of both messages receive a boxed long of 0 as the
            // session id and event id.
            SendMvpMsg(Tags.MDL_IS_CURRENTSESSION_CHANGED, 0l);
            SendMvpMsg(Tags.MCR_EVENT_SELECTED, 0l);
        }

        public LorroRixConfig GetServerConfig()
        {
            return ConfigMng.GetConfig();
        }

        #endregion
    }
}
