/*
 * Reacts to client configuration changes by restarting the web API server, re-pointing the
 * followed session, triggering a lap-time history message and switching how driver names are
 * displayed. Each flag in the LorroRixClientConfigArg payload is checked on its own, so one
 * message can trigger several of these actions in turn. It also gives callers the model's client
 * configuration and data grid configuration managers.
 */
using System;
using System.Threading.Tasks;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.PersistenceData;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceClientConfig : Atom.Mvp.Service<LorroRixClientModel>, LorroRix.Client.IService.Service.IServiceClientConfig
    {
        #region Constructeur

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public ServiceClientConfig()
        {
            this.SubscribeMvpMsg(LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration, Atom.Mvp.MsgPriority.Normal);
        }

        #endregion

        #region       Publiques / API

        /// <summary>
        /// Le gestionnaire de datas
        /// </summary>
        public IConfigClientManager ConfigMng { get { return this.Mdl.ConfigMng; } }

        /// <summary>
        /// Le gestionnaire de datas
        /// </summary>
        public IDataGridConfigManager DataGridConfigMng { get { return this.Mdl.DataGridConfigMng; } }

        /// <summary>
        /// Handles only ChangeClientConfiguration; payloads of another type are ignored.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                if (message == LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeClientConfiguration)
                {
                    LorroRixClientConfigArg res = args as LorroRixClientConfigArg;
                    if (res == null) return;
                    if (res.WebApiConfHasChanged)
                    {
                        // The server is stopped and then started again so that the new web API
                        // settings take effect.
                        this.Mdl.StopWebApiServer();
                        this.Mdl.StartWebApiServer();
                    }
                    if (res.FollowCurrentSessionHasChanged)
                    {
                        // The followed event and session are read from the server configuration,
                        // and nothing changes if that configuration is null.
                        var config = this.Mdl.ConfigServerManager.GetConfig();
                        if (config != null)
                            this.Mdl.SrvContextSelector.SetCurrentFollowingSession(config.CurrentEventId, config.CurrentSessionId);
                    }
                    if (res.MovingAverageLapCountChanged || res.StrategyEngineHasChanged)
                    {
                        // Runs on the thread pool, so the handler does not wait for the
                        // subscribers of the resulting message.
                        Task.Run(() => this.UpdateMovigAverageLapCount());
                    }
                    if (res.UseDriverShortNameHasChanged)
                    {
                        // The new value is read back from the stored config rather than from the
                        // payload. It is applied to the view models before
                        // ChangeShortNameDisplayOption is sent, so listeners see the models
                        // already switched.
                        bool useDriverShortName = ((Atom.Mvp.IDataManager<LorroRixClientConfig>)this.Mdl.ConfigMng).GetValue().UseDriverShortName;
                        SetUseShortNameDisplayOption(useDriverShortName);
                        this.SendMvpMsg(LorroRix.Client.IService.Constants.MessagesClientConfig.ChangeShortNameDisplayOption, useDriverShortName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the exception is not rethrown.
                this.Logger.Warn(ex.Message);
            }
        }

        /// <summary>
        /// Définit le mode d'affichage DriverShortName ou DisplayTag pour l'observable et les viewmodels
        /// </summary>
        /// <param name="useDriverShortName">True DriverShortName sinon DisplayTag</param>
        public void SetUseShortNameDisplayOption(Boolean useDriverShortName)
        {
            // These are static settings, so one call changes the display for every instance of
            // each listed view model type.
            LorroRix.Client.ObjectData.ViewModel.LaptimeViewModel.UseShortNameDisplayOption = useDriverShortName;
            LorroRix.Client.ObjectData.ViewModel.LiveGapViewModel.UseShortNameDisplayOption = useDriverShortName;
            LorroRix.Client.ObjectData.ViewModel.MapCarViewModel.UseShortNameDisplayOption = useDriverShortName;
            LorroRix.Client.ObjectData.ViewModel.CarViewModel.UseShortNameDisplayOption = useDriverShortName;
            LorroRix.Client.ObjectData.ViewModel.GraphCarDriverViewModel.UseShortNameDisplayOption = useDriverShortName;
            LorroRix.Client.ObjectData.ViewModel.Scheduler.CarItem.UseShortNameDisplayOption = useDriverShortName;
        }

        #endregion

        #region       Privée / Interne

        /// <summary>
        /// Only sends GPS_HISTORY_CHANGED with a null argument; nothing is computed here.
        /// </summary>
        private void UpdateMovigAverageLapCount()
        {
            this.SendMvpMsg(LorroRix.Client.IService.Constants.MessagesLapTimes.GPS_HISTORY_CHANGED, null);
        }

        #endregion
    }
}
