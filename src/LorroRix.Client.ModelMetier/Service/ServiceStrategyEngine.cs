using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using LorroRix.StrategyEngine.Core;
using LorroRix.StrategyEngine.Endurance;
using LorroRix.StrategyEngine.ISe.Proxy;
using LorroRix.StrategyEngine.Zenvetor;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceStrategyEngine : Service<LorroRixClientModel>, IServiceStrategyEngine, IDisposable
    {
        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;
        public ServiceStrategyEngine()
        {
            this.SubscribeMvpMsg(Messages.LTS_SessionChanged, MsgPriority.Normal);
            this.SubscribeMvpMsg(Messages.STC_LoadSessionCompleted, MsgPriority.Normal);
            this.SubscribeMvpMsg(Messages.LTC_ConfigChanged, MsgPriority.Normal);
            // Exit is handled at Normal priority, while the other messages use Service priority.
            this.SubscribeMvpMsg(Messages.LTC_ExitApplication, MsgPriority.Normal);
        }
        public override void OnMvpMsgreceived(string message, object args)
        {
            switch(message)
            {
                case Messages.LTS_SessionChanged:
                    this.StartStrategyEngine(this.Mdl.ConfigMng.StrategyEngineInstanceType);
                    return;
                case Messages.STC_LoadSessionCompleted:
                    var sessionResult = args as WcfMsgSetSession.Results;
                    // A loaded session is accepted only if it is the one the engine already runs
                    // on, or if no engine is running (id 0).
                    if (sessionResult != null && sessionResult.Session != null &&
                        (sessionResult.Session.Id == this._currentSessionId || this._currentSessionId == 0))
                    {
                        this.StartStrategyEngine(this.Mdl.ConfigMng.StrategyEngineInstanceType);
                        return;
                    }
                    return;
                case Messages.LTC_ConfigChanged:
                    var configArg = args as LorroRixClientConfigArg;
                    if(configArg == null || configArg.StrategyEngineHasChanged == false) return;

                    var cfg = this.Mdl.ConfigMng as IConfigClientManager;
                    this.StartStrategyEngine(cfg.StrategyEngineInstanceType);
                    return;
                case Messages.LTC_ExitApplication:
                    this.StopStrategyEngine();
                    return;
            }
        }

        #region IDisposable Implementation
        private bool _disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Annuler le CancellationTokenSource
                    if (cancellationTokenSource != null)
                    {
                        // The token source is cancelled before it is disposed, so running engine
                        // work sees the cancellation.
                        cancellationTokenSource.Cancel();
                        cancellationTokenSource.Dispose();
                        cancellationTokenSource = null;
                    }

                    // Dispose le strategyEngine si c'est IDisposable
                    this.strategyEngine?.Dispose();
                    this.strategyEngine = null;
                }

                _disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Stope et relance l'instance sélectionnée du moteur de stratégie déclenchée par la sélection de la session.
        /// </summary>
        public void StartStrategyEngine(StrategyEngineInstanceType strategyEngineInstanceType)
        {
            try
            {
                // StopStrategyEngine takes the same lock; Monitor locks are re-entrant, so calling
                // it from inside this block does not deadlock.
                lock (this._strategyLocker)
                {
                    // Entretemps la session peut être à  null
                    var session = this.Mdl.SessionManager.GetValue(this.Mdl.SrvContextSelector.CurrentSessionId);

                    //INTERDICTION !!! : L'engine est désactivé en connexion via Proxy(WPF->RSS->RCS)
                    if (this.Mdl.SrvWcfClient.ConnectionMode == EConnectionMode.Remote &&
                        strategyEngineInstanceType != StrategyEngineInstanceType.Not_Defined)
                    {
                        // In proxy connection mode every request is treated as Disable, whatever
                        // type was asked for.
                        strategyEngineInstanceType = StrategyEngineInstanceType.Not_Defined;
                    }

                    // Si le moteur n'est pas activé on ne va pas plus loin.
                    if (strategyEngineInstanceType == StrategyEngineInstanceType.Not_Defined)
                    {
                        // Disabling stops any running engine and clears the extrapolated laps.
                        StopStrategyEngine();
                        this.Mdl.SrvCalcul.DeleteExtrapolatedLaps(0);
                        return;
                    }

                    // Ne doit pas être rejoué sur la même session ! La méthode est appelée autant de fois qu'il y a de messages arrivés (maxi 3)
                    // sur une session (changements de paramétrage) !!!
                    // Elle doit aussi bloquer les messages intempestifs STC sur une session en cours sans que ses paramètres n'aient changés.
                    if (this._moteurType == this.Mdl.ConfigMng.StrategyEngineInstanceType &&
                        this._currentExternalStrategyExePath == this.Mdl.ConfigMng.ExternalStrategyExePath &&
                        this._currentSessionId == this.Mdl.SrvContextSelector.CurrentSessionId &&
                        this._currentSessionId != 0 &&
                        session != null &&
                        session.SessionType == SessionType.Race &&
                        this._currentSessionType == SessionType.Race) return;

                    // Stopping resets the type to Disable and the session id to 0, so the
                    // duplicate check above cannot match again until a new start records them.
                    this.StopStrategyEngine();

                    if (session != null && session.SessionType == SessionType.Race)
                    {
                        // On sauve les paramètres de session sur la sessionsdéfinies'il en existe une.
                        this._moteurType = strategyEngineInstanceType;
                        this._currentSessionId = this.Mdl.SrvContextSelector.CurrentSessionId;
                        this._currentSessionType = session.SessionType;

                        switch (this.Mdl.ConfigMng.StrategyEngineInstanceType)
                        {
                            case StrategyEngineInstanceType.Custom:
                                this.strategyEngine = null;
                                this.LaunchStrategyEngineProcess();
                                break;

                            case StrategyEngineInstanceType.Endurance:
                                this.strategyEngine = StrategyEngineEndurance.Instance;
                                // Each start gets a new token source; passing its token to
                                // Task.Run as well means a cancel issued before the task begins
                                // prevents Initialize from running.
                                this.cancellationTokenSource = new CancellationTokenSource();
                                this.cancellationToken = this.cancellationTokenSource.Token;
                                this.strategyEngine.CancellationToken = this.cancellationToken;
                                Task.Run(() => this.StartRseEndurance(), this.cancellationToken);
                                break;

                            case StrategyEngineInstanceType.Zenvetor:
                                this.strategyEngine = StrategyEngineZenvetor.Instance;
                                this.cancellationTokenSource = new CancellationTokenSource();
                                this.cancellationToken = this.cancellationTokenSource.Token;
                                this.strategyEngine.CancellationToken = this.cancellationToken;
                                Task.Run(() => this.StartRseZenvetor(), this.cancellationToken);
                                break;
                        }
                    }
                    else
                    {
                        // Si pas de session courante on vire les calculs LE.
                        this.Mdl.SrvCalcul.DeleteExtrapolatedLaps(0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed start never reaches the message dispatcher.
                this.Logger.Warn(this.GetType().Name + " | StartStrategyEngine " + ex.Message);
            }
        }

        /// <summary>
        /// Stop le moteur déclenché pendant l'envoi de paramètres STC si une session est détectée.
        /// </summary>
        public void StopStrategyEngine()
        {
            lock (this._strategyLocker)
            {
                try
                {
                    // The kind of engine last started decides how it is stopped; with Disable
                    // there is nothing to stop.
                    switch (this._moteurType)
                    {
                        case StrategyEngineInstanceType.Custom:
                            // fiche 5549
                            this.KillProcess(this._currentExternalStrategyExePath);
                            this.KillProcess(this.Mdl.ConfigMng.ExternalStrategyExePath);
                            break;

                        case StrategyEngineInstanceType.Endurance:
                        case StrategyEngineInstanceType.Zenvetor:
                            try
                            {
                                if (this.cancellationTokenSource != null)
                                {
                                    // Cancellation comes before Dispose, so work watching the
                                    // token is told to end before the engine is torn down.
                                    this.cancellationTokenSource.Cancel();
                                }
                                this.strategyEngine?.Dispose();
                                this.cancellationTokenSource?.Dispose();
                                this.cancellationTokenSource = null;
                                this.cancellationToken = CancellationToken.None;
                            }
                            catch (Exception ex)
                            {
                                this.Logger.Warn(this.GetType().Name + " | StopStrategyEngine | Dispose | " + ex.Message);
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Warn(this.GetType().Name + " | StopStrategyEngine | " + ex.Message);
                }
                finally
                {
                    // These resets run even when killing or disposing throws, so state is never
                    // left describing an engine that failed to stop.
                    this._moteurType = StrategyEngineInstanceType.Not_Defined;
                    this._currentSessionId = 0;
                    this._currentSessionType = SessionType.Not_Defined;
                    this._currentExternalStrategyExePath = null; // fiche 5549
                    this.strategyEngine = null;
                }
            }
        }

        /// <summary>
        /// Arrête les process lancés
        /// </summary>
        /// <param name="fullpath"></param>
        private void KillProcess(string fullpath)
        {
            // An empty or whitespace path kills nothing.
            if (string.IsNullOrWhiteSpace(fullpath)) return;
            try
            {
                // Cherche si le processus est déjà en cours d'exécution
                Process[] existingProcesses = this.GetProcessByName(fullpath);

                if (!existingProcesses.IsNullOrEmpty())
                {
                    // Ferme toutes les instances existantes
                    foreach (var process in existingProcesses)
                    {
                        try
                        {
                            process.Kill(); // Ferme le processus
                        }
                        catch (Exception ex)
                        {
                            // Si le processus ne peut pas être fermé, une exception peut être levée.
                            this.Logger.Warn(this.GetType().Name + " | KillProcess " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " | KillProcess " + ex.Message);
            }
        }

        /// <summary>
        /// Lance le moteur en mode externe
        /// </summary>
        private void LaunchStrategyEngineProcess()
        {
            // Fiche 5929 Control Streaming
            var lic = LicenseInformation.Instance.GetPermission(LorroRixPermissions.ControlStreaming);
            // Without the permission nothing is recorded, so the recorded path stays null and a
            // stop kills only the configured path.
            if (!lic)
            {
                return;
            }
            try
            {
                // On lance le process externe
                string exeFullPath = this.Mdl.ConfigMng.ExternalStrategyExePath;

                // Fiche 5549, on sauve l'exe courant si existant
                this._currentExternalStrategyExePath = exeFullPath;

                if (string.IsNullOrWhiteSpace(exeFullPath) || !File.Exists(exeFullPath))
                {
                    this.Logger.Warn("Le fichier du programme moteur est introuvable : " + (exeFullPath ?? "NULL") + ", erreur #98398746352");
                    return;
                }

                // Cherche si le processus est déjà en cours d'exécution
                Process[] existingProcesses = this.GetProcessByName(exeFullPath);

                // Fichier fourni en MULTI : on laisse l'utilisateur avancer tranquillement.
                if (!existingProcesses.IsNullOrEmpty()) return;

                // Si tout est ok, on prépare le lancement asynchrone
                string arguments = this.Mdl.ConfigMng.ExternalStrategyExeArgs;
                // The Process object is not kept; a later stop finds the program by name instead.
                Task.Run(() =>
                {
                    return Process.Start(new ProcessStartInfo
                    {
                        FileName = exeFullPath,
                        Arguments = arguments,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    });
                });
            }
            catch (Exception ex)
            {
                this.Logger.Warn(this.GetType().Name + " | LaunchStrategyEngineProcess " + ex.Message);
            }
        }

        /// <summary>
        /// Retourne le ou les process existants.
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        private Process[] GetProcessByName(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath)) return null;
            // A path whose file no longer exists gives null, so processes are looked up only while
            // the executable is still on disk.
            if (!File.Exists(fullPath)) return null;

            var file = Path.GetFileNameWithoutExtension(fullPath);

            var process = Process.GetProcessesByName(file);

            return process;
        }

        /// <summary>
        /// Lance le moteur EnduranceStrategyEngine. A appeler en dehors du thread principal ou en asynchrome.
        /// </summary>
        private void StartRseEndurance()
        {
            ((StrategyEngineEndurance)this.strategyEngine).Initialize
                (
                    this.Kernel.Resolve<ISeEventProxy>(),
                    this.Kernel.Resolve<ISeSessionProxy>(),
                    this.Kernel.Resolve<ISeTrackProxy>(),
                    this.Kernel.Resolve<ISeCarsProxy>(),
                    this.Kernel.Resolve<ISeLapsProxy>(),
                    this.Kernel.Resolve<ISeCustomFieldsProxy>(),
                    this.Kernel.Resolve<ISeCustomValuesProxy>(),
                    this.Kernel.Resolve<ISeCustomViewsProxy>(),
                    10000 // mettre le délais du timer interne en mode attente de données en ms, 10000 ou + en prod
                );
        }

        /// <summary>
        /// Lance le moteur ZenvetorStrategyEngine. A appeler en dehors du thread principal ou en asynchrome.
        /// </summary>
        private void StartRseZenvetor()
        {
            ((StrategyEngineZenvetor)this.strategyEngine).Initialize
            (
                this.Kernel.Resolve<ISeEventProxy>(),
                this.Kernel.Resolve<ISeSessionProxy>(),
                this.Kernel.Resolve<ISeTrackProxy>(),
                this.Kernel.Resolve<ISeCarsProxy>(),
                this.Kernel.Resolve<ISeLapsProxy>(),
                this.Kernel.Resolve<ISeCustomFieldsProxy>(),
                this.Kernel.Resolve<ISeCustomValuesProxy>(),
                this.Kernel.Resolve<ISeCustomViewsProxy>(),
                10000 // mettre le délais du timer interne en mode attente de données en ms, 10000 ou + en prod
            );
        }


        /// <summary>
        /// Guards the engine fields and the start and stop sequences.
        /// </summary>
        private readonly object _strategyLocker = new object();
        /// <summary>
        /// 0 means no engine is running; the duplicate check refuses to match on it.
        /// </summary>
        private long _currentSessionId = 0;
        private SessionType _currentSessionType = SessionType.Not_Defined;
        private StrategyEngineInstanceType _moteurType = StrategyEngineInstanceType.Not_Defined;
        private string _currentExternalStrategyExePath = null; // fiche 5549
        private StrategyEngineBase strategyEngine = null;
    }
}
