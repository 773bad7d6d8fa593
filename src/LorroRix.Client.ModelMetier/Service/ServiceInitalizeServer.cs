/*
 * Sets up the client's business model and server-side services for one of three connection modes.
 * InitializeServerComponents stops a running RPC server, resets the ServerLabel singleton flags,
 * then registers IoC components and resolves and initializes the model as the mode requires. In
 * standalone and client-server modes the camera-box video stream starts when configuration enables
 * it. A close-request subscription then lets OnMvpMsgreceived stop that stream.
 */
namespace LorroRix.Client.ModelMetier.Service
{
    using Atom.Mvp.Lib.ServerConnectionView;
    using LorroRix.Client.IService.Service;
    using LorroRix.Client.StaticData;
    using LorroRix.Initialization;
    using LorroRix.ModelMetier;
    using LorroRix.ObjectData;
    using LorroRix.StaticData;
    using System;
    using static LorroRix.StaticData.ServerLabel;
    using modelMetier = LorroRix.ModelMetier.LorroRixModel;

    public class ServiceInitalizeServer : Atom.Mvp.Service<LorroRixClientModel>, IServiceInitalizeServer
    {
        /// <summary>
        /// Set to true only by the client-server branch; StopWcfServerIfneeded does nothing while
        /// it is false.
        /// </summary>
        private bool isWcfServerStarted;

        public void InitializeServerComponents(EConnectionMode mode, int portNumberForServer, Action<string> updateStatus = null)
        {
            // Runs before anything is registered, so an RPC server started by an earlier
            // client-server call is stopped first.
            this.StopWcfServerIfneeded();
            // Both flags start false on every call; only the standalone branch sets IsLocal back
            // to true, and no branch sets IsMainApp.
            ServerLabel.GetInstance().IsMainApp = false;
            ServerLabel.GetInstance().IsLocal = false;
            switch (mode)
            {
                case EConnectionMode.StandAlone:
                    {
                        ServerLabel.GetInstance().IsLocal = true;

                        InitializationIoc.InitLocalIocComponent(Kernel);
                        InitializationIoc.InitLocalIocSevices(Kernel);
                        InitializationIoc.InitIocSevices(Kernel, false);

                        this.Mdl.SrvWcfClient.ActiveLocalMode(true);
                        modelMetier currentModel;
                        (currentModel = Atom.Mvp.MvpKernel.GetInstance().Kernel.Resolve<modelMetier>(ServerLabel.GetInstance().Model)).UpdateStatus = updateStatus;
                        currentModel.Init();

                        this.InitServerCamBox(currentModel);
                        break;
                    }
                case EConnectionMode.Remote:
                    {
                        // Remote mode registers no components and initializes no model; it only
                        // switches the WCF client out of local mode.
                        this.Mdl.SrvWcfClient.ActiveLocalMode(false);
                        break;
                    }
                case EConnectionMode.ClientServer:
                    {
                        this.Mdl.SrvWcfClient.ActiveLocalMode(false);

                        modelMetier modelRCT;
                        InitializationIoc.InitIocComponent(Kernel, ServerLabel.GetInstance().Model);
                        InitializationIoc.InitIocSevices(Kernel, false);

                        (modelRCT = Atom.Mvp.MvpKernel.GetInstance().Kernel.Resolve<modelMetier>(ServerLabel.GetInstance().Model)).Init();
                        LorroRixConfig cfg = modelRCT.ConfigMng.GetValue();
                        // The port is cast to UInt16, so 65536 would be stored as 0; the config is
                        // written back only when the values differ, and a stored 8080 against a
                        // requested 8080 causes no write.
                        if (cfg.WcfPortServer != (UInt16)portNumberForServer)
                        {
                            cfg.WcfPortServer = (UInt16)portNumberForServer;
                            modelRCT.ConfigMng.SetValue(cfg);
                        }
                        modelRCT.UpdateStatus = updateStatus;

                        modelRCT.ConnectToDatabase();

                        this.InitServerCamBox(modelRCT);

                        this.isWcfServerStarted = true;
                        break;
                    }
                default: break;
            }
        }

        public void StopWcfServerIfneeded()
        {
            if (this.isWcfServerStarted)
            {
                // Resolves the model under the Etat.FSolo.Model key; a null result skips the stop.
                modelMetier modelRCT = Atom.Mvp.MvpKernel.GetInstance().Kernel.Resolve<modelMetier>(Etat.FSolo.Model);
                if (modelRCT != null)
                {
                    modelRCT.SrvHostRpcServer?.StopRpcServer();
                }
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            // InitServerCamBox subscribes to this message right after starting the video stream;
            // receiving it stops that stream.
            if (message == RctMsg.CLOSE_REQUEST)
            {
                modelMetier modelRCT = Atom.Mvp.MvpKernel.GetInstance().Kernel.Resolve<modelMetier>(ServerLabel.GetInstance().Model);
                if (modelRCT != null)
                    modelRCT.SrvVideoStream?.StopServer();
            }
        }

        #region Private Service

        private void InitServerCamBox(modelMetier currentModel)
        {
            // When CamBoxEnabled is false, neither the stream start nor the close-request
            // subscription happens.
            bool camBoxConfig = currentModel.ConfigMng.GetValue().CamBoxEnabled;
            if (camBoxConfig)
            {
                currentModel.SrvVideoStream.StartServer();
                this.SubscribeMvpMsg(RctMsg.CLOSE_REQUEST, Atom.Mvp.MsgPriority.Normal);
            }
        }
        #endregion
    }
}
