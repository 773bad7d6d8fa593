using System.Text;
using Atom.Core;

namespace Atom.Mvp.DataManager
{
    /// <summary>
    /// Classe pour gérer les data managers persistants.
    /// </summary>
    /// <remarks>
    /// Utilise un chemin de base pour stocker les fichiers des data managers persistants.
    /// L'idée générale :
    ///     - On commence par charger les fichiers des data managers persistants.
    ///     - Pour chacun de ces fichiers, si sa date de dernière mise à jour dépasse l'expiration indiquée dans le fichier,
    ///          on le supprime directement.
    ///          Ceci empêche que les data managers des caches de données utilisées uniquement par des ordis MVP qui
    ///          ne s'allument pas souvent, ne soient pas chargées avec des données trop vieilles.
    ///     - Puis on scan les data managers sous controle du handler (la table des configurations),
    ///          si leur insertion dans un cache doit être persistante, c'est à dire que son nom est défini dans la collection,
    ///          on charge les données se trouvant dans le fichier ver le data manager.
    ///     - on demande alors que le data manager soit chargé dans le cache.
    ///     - On demande un LoadDelta qui permettra de mettre à jour les données du data manager.
    /// Lors de la fermeture de l'application, on ecrit le contenu des data managers dans leur fichier.
    /// </remarks>
    public abstract class PersistantDataManagerHandler<T> : ServiceAsync<T> where T : Model
    {
        #region attributs
        /// <summary>
        /// Chemin du répertoire contenant les fichiers des data managers.
        /// </summary>
        private string peristantDataMngDirectoryPath;

        /// <summary>
        /// Table contenant les configurations des datamanages à gérer.
        /// </summary>
        private Dictionary<string, PersistantDataManagerConfig> dataMgrsConfigTable;

        /// <summary>
        /// Nom du datasource source des persistant data managers.
        /// </summary>
        private string datasource;
        #endregion attributs

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="interval">Intervalle de reafraichissement.</param>
        public PersistantDataManagerHandler(int interval) : base(interval)
        {
            // Keys are data types, so AddConfig replaces an earlier config for the same type
            // instead of adding a second one.
            this.dataMgrsConfigTable = new Dictionary<string, PersistantDataManagerConfig>();

            // Registering the group, the handler and the subscription together ties the
            // write-on-request path to the message: OnMvpMsgreceived queues it and
            // TryWritePersistantEntityManagers later processes it.
            this.GroupMessageList.Add(MsgSystem.WritePersistantDataManagers);
            this.ProcessActions.Add(MsgSystem.WritePersistantDataManagers, this.TryWritePersistantEntityManagers);
            this.SubscribeMvpMsg(MsgSystem.WritePersistantDataManagers, MsgPriority.Normal);
        }
        #region properties

        /// <summary>
        /// Indique si la gestion des data managers persistants est activée.
        /// </summary>
        protected abstract bool IsEnabled { get; }

        /// <summary>
        /// Lit et écrit le chemin du répertoire contenant les fichiers des data managers.
        /// </summary>
        protected string PeristantDataMngDirectoryPath
        {
            get { return this.peristantDataMngDirectoryPath; }
            set { this.peristantDataMngDirectoryPath = value; }
        }

        /// <summary>
        /// Lit et écrit le nom du datasource source des persistant data managers.
        /// </summary>
        protected string Datasource
        {
            get { return this.datasource; }
            set { this.datasource = value; }
        }

        #endregion properties

        #region overriddes

        /// <summary>
        /// Initialise les configurations des data managers pour le datasource indiqué.
        /// </summary>
        /// <param name="datasourceName">Nom du datasource.</param>
        public abstract void InitDatamangerConfigs(string datasourceName);

        /// <summary>
        /// Notifie la reception d'un message MVP.
        /// </summary>
        /// <param name="message">Message MVP.</param>
        /// <param name="args">Parametres associé au message.</param>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                // Any other message is ignored; only this one leads to a write of data managers.
                if (message == MsgSystem.WritePersistantDataManagers)
                {
                    this.TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a failed enqueue never reaches the sender of the
                // message.
                Logger.Warn(ex.Message);
            }
        }
        #endregion overriddes

        #region public services

        /// <summary>
        /// Lance le LoadDelta des data managers.
        /// </summary>
        public void LoadAllDeltaData(bool synchrone = false)
        {
            foreach (PersistantDataManagerConfig config in this.dataMgrsConfigTable.Values)
            {
                try
                {
                    // Configs that may not ask the server are skipped; a missing Service is
                    // skipped silently through the null-conditional call.
                    if (config.CanAskDeltaFromServer)
                    {
                        config.Service?.AskGetDelta(synchrone);
                    }
                }
                catch (Exception ex)
                {
                    // Each config has its own try block, so one failing delta request does not
                    // stop the others.
                    Logger.Warn(ex);
                }
            }
        }

        /// <summary>
        /// Lance le LoadDelta des data managers.
        /// </summary>
        public void LoadDeltaData(string dataType, bool synchrone = false)
        {
            // A null or empty type is ignored without any result, unlike LoadDataManager, which
            // reports a failure.
            if (String.IsNullOrEmpty(dataType))
            {
                return;
            }

            if (this.dataMgrsConfigTable.TryGetValue(dataType, out PersistantDataManagerConfig configFound))
            {
                try
                {
                    if (configFound.CanAskDeltaFromServer)
                    {
                        configFound.Service?.AskGetDelta(synchrone);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }
            }
        }

        /// <summary>
        /// Charge tous les persisted data managers avec les données stockées dans chacun des fichiers.
        /// </summary>
        /// <returns>
        /// Retourne Result.Ok si tous se passe bien.
        /// Retourne Result.Fail contenant le message relatif à l'échec.
        /// </returns>
        public Result LoadAllDataManager()
        {
            try
            {
                if (!this.IsEnabled)
                {
                    return Result.Fail(DataConstants.DESACTIVE);
                }

                // The directory must exist before anything is listed; Directory.GetFiles would
                // throw otherwise.
                if (String.IsNullOrEmpty(this.PeristantDataMngDirectoryPath) || !Directory.Exists(this.PeristantDataMngDirectoryPath))
                {
                    return Result.Fail(DataConstants.DIR_DATAMNG_PATH_NOT_SET);
                }

                if (String.IsNullOrEmpty(this.Datasource))
                {
                    return Result.Fail(DataConstants.NO_DATASOURCE_SET);
                }

                string[] fileNames = Directory.GetFiles(this.PeristantDataMngDirectoryPath);
                // An empty directory counts as a failure, so callers see NO_FILE_FOUND rather than
                // Ok on a first start.
                if (EnumerableTools.IsNullOrEmpty<string>(fileNames))
                {
                    return Result.Fail(DataConstants.NO_FILE_FOUND);
                }

                // Errors from each file are collected and the loop goes on, so one bad file does
                // not block the others; all messages come back together in one Fail.
                StringBuilder strBld = new StringBuilder();
                foreach (string fileName in fileNames)
                {
                    // Age is taken from the file's write time in UTC, not from anything stored
                    // inside the file.
                    var lastModified = File.GetLastWriteTimeUtc(fileName);

                    var lastModifiedDuration = DateTime.UtcNow - lastModified;

                    //On supprime le fichier si son data manager n'a pas été modifié depuis plus de 5 jours.
                    if (lastModifiedDuration.TotalMinutes > 7200d)
                    {
                        try
                        {
                            File.Delete(fileName);
                            // Both branches continue, so a file that could not be deleted is still
                            // not loaded.
                            continue;
                        }
                        catch (Exception ex)
                        {
                            strBld.AppendLine(ex.Message);
                            continue;
                        }
                    }

                    PersistantDataManagerInfo persistantDataManagerInfo;
                    persistantDataManagerInfo = StringXml<PersistantDataManagerInfo>.DeserializeDataContract(File.ReadAllText(fileName));
                    // A file that does not deserialize is reported and left on disk; it is not
                    // deleted here.
                    if (persistantDataManagerInfo == null)
                    {
                        strBld.AppendLine($"{DataConstants.DATAMNG_INTRUSION}{fileName}");
                        continue;
                    }

                    // The per-file expiration, in minutes, comes from the file itself and can only
                    // shorten the 5-day limit. For example, a value of 60 discards any file
                    // written more than an hour ago.
                    if (lastModifiedDuration.TotalMinutes > persistantDataManagerInfo.ExpirationDuration)
                    {
                        try
                        {
                            File.Delete(fileName);
                            continue;
                        }
                        catch (Exception ex)
                        {
                            strBld.AppendLine(ex.Message);
                            continue;
                        }
                    }

                    // Data is loaded only when it came from the current datasource and its type
                    // has a registered config; any other file is kept but ignored without an
                    // error.
                    if (this.Datasource.Equals(persistantDataManagerInfo.Datasource, StringComparison.InvariantCultureIgnoreCase)
                    &&
                        this.dataMgrsConfigTable.TryGetValue(persistantDataManagerInfo.DataType, out PersistantDataManagerConfig config))
                    {
                        Result res = config.DataManager.LoadBytes(persistantDataManagerInfo.Data);
                        if (res.IsFailure)
                        {
                            strBld.AppendLine(res.ErrorMsg);
                        }
                    }
                }

                if (strBld.Length > 0)
                {
                    return Result.Fail(strBld.ToString());
                }

                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Charge le persisted datamanagers avec les données stockées dans le fichier associé au type.
        /// </summary>
        /// <returns>
        /// Retourne Result.Ok si tous se passe bien.
        /// Retourne Result.Fail contenant le message relatif à l'échec.
        /// </returns>
        public Result LoadDataManager(string dataType)
        {
            if (!this.IsEnabled)
            {
                return Result.Fail(DataConstants.DESACTIVE);
            }

            if (String.IsNullOrEmpty(dataType))
            {
                return Result.Fail(DataConstants.NO_DATAMNG_FOUND_FOR_TYPE);
            }

            try
            {
                // An unknown type or an invalid config gives Ok without loading anything.
                if (this.dataMgrsConfigTable.TryGetValue(dataType, out PersistantDataManagerConfig configFound) && configFound.IsValid)
                {
                    // An already loaded data manager is not reloaded from disk, so data in memory
                    // is never overwritten by the file.
                    if (configFound.DataManager.IsLoaded)
                    {
                        return Result.Ok();
                    }
                    var fullFileName = Path.Combine(this.peristantDataMngDirectoryPath, configFound.DataManager.FileName);

                    // When there is no file yet, one is written first from the current contents of
                    // the data manager, so the read below always has a file. Blocking on .Result
                    // makes this method synchronous.
                    if (!File.Exists(fullFileName))
                    {
                        var res = WritePersistantDataManagerAsync(configFound).Result;
                        if (res.IsFailure)
                        {
                            return res;
                        }
                    }

                    Result<PersistantDataManagerInfo> delData = this.LoadPersistantDataManager(fullFileName, configFound);
                    if (delData.IsFailure)
                    {
                        return Result.Fail(delData.ErrorMsg);
                    }
                    PersistantDataManagerInfo persistantDataManagerInfo = delData.Value;

                    // Expiration is checked after the read. A file that is too old is rebuilt from
                    // memory rather than just deleted, and the data loaded is the rebuilt data.
                    var lastModified = File.GetLastWriteTimeUtc(fullFileName);

                    var lastModifiedDuration = DateTime.UtcNow - lastModified;

                    //On fait du nettoyage, de temps en temps, en plus des nettoyages demandé à l'arretr de l'application.
                    if (lastModifiedDuration.TotalMinutes > persistantDataManagerInfo.ExpirationDuration)
                    {
                        var fatal = this.DeleteThenRecreatePersitantDataManager(fullFileName, configFound);
                        if (fatal.IsSuccess)
                        {
                            persistantDataManagerInfo = fatal.Value;
                        }
                        else
                        {
                            return Result.Fail(fatal.ErrorMsg);
                        }
                    }


                    // The data comes from the file, from a rebuilt file, or from a fallback built
                    // in memory by LoadPersistantDataManager.
                    return configFound.DataManager.LoadBytes(persistantDataManagerInfo.Data);
                }

                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Supprime tous les fichiers du dossier de stockage des datamanagers qui n'ont pas modifiés depuis plus de 5 jours.
        /// </summary>
        /// <returns>
        /// Retourne Result.Ok si tous se passe bien.
        /// Retourne Result.Fail contenant le message relatif à l'échec.
        /// </returns>
        public Result DeleteExpiratedDataManagers()
        {
            try
            {
                // Unlike LoadAllDataManager, this does not check IsEnabled or Datasource, so it
                // cleans the directory even when the feature is disabled.
                if (String.IsNullOrEmpty(this.PeristantDataMngDirectoryPath) || !Directory.Exists(this.PeristantDataMngDirectoryPath))
                {
                    return Result.Fail(DataConstants.DIR_DATAMNG_PATH_NOT_SET);
                }

                string[] dataManagers = Directory.GetFiles(this.PeristantDataMngDirectoryPath);
                // An empty directory is not an error here; it returns Ok.
                if (!EnumerableTools.IsNullOrEmpty<string>(dataManagers))
                {
                    StringBuilder strBld = new StringBuilder();
                    foreach (string file in dataManagers)
                    {
                        var lastModified = File.GetLastWriteTimeUtc(file);

                        var lastModifiedDuration = DateTime.UtcNow - lastModified;

                        //On supprime le fichier si son data manager n'a pas été modifié depuis plus de 5 jours.
                        if (lastModifiedDuration.TotalMinutes > 7200d)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch (Exception ex)
                            {
                                strBld.AppendLine(ex.Message);
                            }
                        }
                    }

                    if (strBld.Length > 0)
                    {
                        return Result.Fail(strBld.ToString());
                    }
                }
                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }


        /// <summary>
        /// Supprime le fichier contenant les données des datamanagers associé au dataType.
        /// </summary>
        /// <returns>
        /// Retourne Result.Ok si tous se passe bien.
        /// Retourne Result.Fail contenant le message relatif à l'échec.
        /// </returns>
        protected Result DeleteDataManager(string dataType)
        {
            // Only null is rejected. An empty string goes on to the dictionary lookup, finds
            // nothing, and returns Ok.
            if (dataType == null)
            {
                return Result.Fail(DataConstants.NO_DATAMNG_DATATYPE_FOUND);
            }
            try
            {
                if (this.dataMgrsConfigTable.TryGetValue(dataType, out PersistantDataManagerConfig configFound)
                && configFound.IsValid)
                {
                    var fileName = Path.Combine(this.PeristantDataMngDirectoryPath, configFound.DataManager.FileName);

                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Ajoute une configuration de Persisted Data Manager.
        /// </summary>
        /// <param name="config">Configuration.</param>
        protected void AddConfig(PersistantDataManagerConfig config)
        {
            // Invalid configs are dropped silently, so every stored config can be assumed valid
            // later.
            if (config == null || !config.IsValid)
            {
                return;
            }

            // The indexer replaces any earlier config for the same type instead of throwing as Add
            // would.
            this.dataMgrsConfigTable[config.DataType] = config;
        }

        /// <summary>
        /// Ecrit le contenu du datamanager dans le fichier associé au datamanager.
        /// </summary>
        /// <returns>
        /// Retourne Result.Ok si tous se passe bien.
        /// Retourne Result.Fail contenant le message relatif à l'échec.
        /// </returns>
        protected async Task<Result> WritePersistantDataManagerAsync(PersistantDataManagerConfig config)
        {
            try
            {
                if (!this.IsEnabled)
                {
                    return Result.Fail(DataConstants.DESACTIVE);
                }

                if (config == null || !config.IsValid)
                {
                    return Result.Fail(DataConstants.DATAMNG_INVALID_CONFIG);
                }

                string filename = Path.Combine(this.peristantDataMngDirectoryPath, config.DataManager.FileName);

                //Si l'état du data manager a changé, on sauvegarde son état.
                if (config.DataManager.HasChanged || !File.Exists(filename))
                {
                    Result res = await new PersistantDataManagerInfo(config.ExpirationDuration, config.DataType, config.DataManager.DatasourceName, config.DataManager.ValuesToBytes()).WriteToFileAsync(filename);
                    if (res.IsSuccess)
                    {
                        // The changed flag is reset only after a successful write, so a failed
                        // write is tried again next time.
                        config.DataManager.ResetHasChanged();
                    }
                    else
                    {
                        this.Logger.Warn(res.ErrorMsg);
                    }
                    return res;
                }
                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }

        /// <summary>
        /// Ecrit le contenu des data managers relatif au persistant data manager s'il a été modifié.
        /// </summary>
        protected void WriteAllPersistantDataManagerAsync()
        {
            try
            {
                if (!this.IsEnabled)
                {
                    return;
                }

                // Each write is waited for, so Parallel.ForEach returns only once all writes are
                // done. At most 2 writes run at the same time.
                Parallel.ForEach(this.dataMgrsConfigTable.Values, new ParallelOptions() { MaxDegreeOfParallelism = 2 }, (configPdm) =>
                {
                    var res = Task.Run(() => this.WritePersistantDataManagerAsync(configPdm)).Result;
                    if (res.IsFailure)
                    {
                        this.Logger.Warn(res.ErrorMsg);
                    }

                });
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Remet à false tous les attributs IsLoaded des data managers.
        /// </summary>
        ///<remarks> Doit toujours etre appelé avant l'arret de l'application.</remarks>
        protected void ResetIsLoadedFlag()
        {
            try
            {
                // An empty table means there is nothing to reset.
                if (!EnumerableTools.IsNullOrEmpty<KeyValuePair<string, PersistantDataManagerConfig>>(this.dataMgrsConfigTable))
                {
                    foreach (PersistantDataManagerConfig config in this.dataMgrsConfigTable.Values)
                    {
                        // A config with no data manager is skipped, because this reset goes over
                        // every stored config.
                        if (config.DataManager != null)
                        {
                            config.DataManager.ResetIsLoaded();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
            }
        }
        #endregion public services

        #region private methods

        /// <summary>
        /// Vérifie si on doit écrire des datamanagers dans leurs fichiers.
        /// </summary>
        /// <param name="args">Message MVP associé.</param>
        private void TryWritePersistantEntityManagers(List<object> args)
        {
            try
            {
                if (!this.IsEnabled || EnumerableTools.IsNullOrEmpty<object>(args))
                {
                    return;
                }

                // The HashSet removes duplicate types, so the same file is not written twice at
                // once for one message.
                HashSet<string> dataTypes = new HashSet<string>();
                foreach (var item in args)
                {
                    // Arguments that are not strings are ignored.
                    if (item is string msgMVP)
                    {
                        dataTypes.Add(msgMVP);
                    }
                }

                // With no usable type, the parallel write is skipped.
                if (dataTypes.Count == 0)
                {
                    return;
                }

                // As in WriteAllPersistantDataManagerAsync, each write is waited for, so this
                // method returns only once the writes are done.
                Parallel.ForEach(dataTypes, new ParallelOptions() { MaxDegreeOfParallelism = 2 }, (dataType) =>
                {
                    // Types without a registered config are ignored.
                    if (this.dataMgrsConfigTable.TryGetValue(dataType, out PersistantDataManagerConfig configFound))
                    {
                        var res = Task.Run(() => this.WritePersistantDataManagerAsync(configFound)).Result;
                        if (res.IsFailure)
                        {
                            this.Logger.Warn(res.ErrorMsg);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                this.Logger.Warn(ex.Message);
            }
        }

        /// <summary>
        /// Recrée les données du data manager à partir du data manager chargé par le DataManager (configfound).
        /// </summary>
        /// <param name="filename">Nom du fichier.</param>
        /// <param name="configFound">Config.</param>
        /// <returns>
        /// Retourne Result.Ok(PersistantDataManagerInfo) en cas de succès.
        /// Sinon retourne Result.Fail contenant le message relatif à l'échec.
        /// </returns>
        private Result<PersistantDataManagerInfo> DeleteThenRecreatePersitantDataManager(string filename, PersistantDataManagerConfig configFound)
        {
            if (String.IsNullOrEmpty(filename))
            {
                return Result.Fail<PersistantDataManagerInfo>(DataConstants.DATAMNG_INVALID_FILENAME);
            }
            if (configFound == null)
            {
                return Result.Fail<PersistantDataManagerInfo>(DataConstants.DATAMNG_INVALID_CONFIG);
            }
            try
            {
                // A failed delete is only logged. The write below uses FileMode.Create and
                // overwrites the file anyway.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(DataConstants.DELETE.Failed() + ex.Message);
            }

            // Blocking on .Result makes this method synchronous. With no file present, the write
            // always happens even when HasChanged is false.
            if (this.WritePersistantDataManagerAsync(configFound).Result.IsFailure)
            {
                return Result.Fail<PersistantDataManagerInfo>(DataConstants.DATAMNG_INTRUSION + filename);
            }
            // The rebuilt file is read back so that the caller gets exactly what is on disk. The
            // result can still be null if deserialization fails.
            return Result.Ok(StringXml<PersistantDataManagerInfo>.DeserializeDataContract(File.ReadAllText(filename)));
        }

        /// <summary>
        /// Recupère les données associées au Persisted datamanager dans le fichier. 
        /// </summary>
        /// <param name="filename">Nom du fichier.</param>
        /// <param name="configFound">Config.</param>
        /// <returns>
        /// Retourne Result.Ok(PersistantDataManagerInfo) en cas de succès.
        /// Sinon retourne Result.Fail contenant le message relatif à l'échec.
        /// </returns>
        private Result<PersistantDataManagerInfo> LoadPersistantDataManager(string filename, PersistantDataManagerConfig configFound)
        {
            if (String.IsNullOrEmpty(filename))
            {
                return Result.Fail<PersistantDataManagerInfo>(DataConstants.DATAMNG_INVALID_FILENAME);
            }
            if (configFound == null)
            {
                return Result.Fail<PersistantDataManagerInfo>(DataConstants.DATAMNG_INVALID_CONFIG);
            }
            PersistantDataManagerInfo persistantDataManagerInfo = StringXml<PersistantDataManagerInfo>.DeserializeDataContract(File.ReadAllText(filename));
            // A file that cannot be read is rebuilt from the data manager in memory rather than
            // reported as an error.
            if (persistantDataManagerInfo == null)
            {
                var result = this.DeleteThenRecreatePersitantDataManager(filename, configFound);
                if (result.IsSuccess)
                {
                    persistantDataManagerInfo = result.Value;
                }

                // If the rebuild also failed, the info is built in memory from the data manager
                // without touching disk.
                if (persistantDataManagerInfo == null && configFound.DataManager != null)
                {
                    persistantDataManagerInfo = new PersistantDataManagerInfo(configFound.ExpirationDuration, configFound.DataType, configFound.DataManager.DatasourceName, configFound.DataManager.ValuesToBytes());
                }
            }

            // This is Ok even when the info is still null, which happens when the data manager
            // itself is null.
            return Result.Ok(persistantDataManagerInfo);
        }
        #endregion private methods

    }
}
