using Atom.Core;
using System.Runtime.Serialization;

namespace Atom.Mvp.DataManager
{
    /// <summary>
    /// Classe décrivant les informations à mettre dans un fichier pour un persisted data manager.
    /// </summary>
    [DataContract]
    public class PersistantDataManagerInfo
    {

        #region attributes
        /// <summary>
        /// Durée de validité des données ecrites dans le fichier.
        /// </summary>
        private int expirationDuration;

        /// <summary>
        /// Type des données stockées dans le fichier.
        /// </summary>
        private string dataType;

        /// <summary>
        /// Nom de la datasource d'ou proviennent les données.
        /// </summary>
        private string datasource;

        /// <summary>
        /// Données sous forme de tableau de bytes.
        /// </summary>
        private byte[] data;
        #endregion attributes

        #region constructors

        /// <summary>
        /// Constructeur sans paramètres.
        /// </summary>
        public PersistantDataManagerInfo()
        { }

        /// <summary>
        /// Constructeur avec paramètres.
        /// </summary>
        /// <param name="expirationDuration">Durée de validité.</param>
        /// <param name="dataType">Type de la donnée.</param>
        /// <param name="datasource">Datasource.</param>
        /// <param name="data">Données du datamanager sous forme binaire.</param>
        public PersistantDataManagerInfo(int expirationDuration, string dataType, string datasource, byte[] data)
        {
            // The private setters are used so that both this constructor and DataContract
            // deserialization can fill the properties.
            this.ExpirationDuration = expirationDuration;
            this.DataType = dataType;
            this.Datasource = datasource;
            this.Data = data;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Lit et écrit la durée de validité.
        /// </summary>
        [DataMember(Order = 1)]
        public int ExpirationDuration
        {
            // The value is in minutes: the handler compares it with TimeSpan.TotalMinutes.
            get { return this.expirationDuration; }
            // The setter stays private; DataContract serialization can still set it.
            private set
            { this.expirationDuration = value; }
        }

        /// <summary>
        /// Lit et écrit le type de la donnée.
        /// </summary>
        [DataMember(Order = 2)]
        public string DataType
        {
            get { return this.dataType; }
            private set
            { this.dataType = value; }
        }

        /// <summary>
        /// Lit et écrit le nom de la datasource dans laquelle se trouvent les données.
        /// </summary>
        [DataMember(Order = 3)]
        public string Datasource
        {
            get { return this.datasource; }
            private set
            { this.datasource = value; }
        }
        
        /// <summary>
        /// Lit et écrit les données binaires du DataManager.
        /// </summary>
        [DataMember(Order = 4)]
        public byte[] Data
        {
            // The handler passes this to DataManager.LoadBytes unchanged, so it must hold the
            // format produced by ValuesToBytes.
            get { return this.data; }
            private set
            { this.data = value; }
        }

        #endregion properties

        #region public methods
        /// <summary>
        /// Ecrit les données de l'objet PersistantDataManager de manière asynchrone dans le fichier.
        /// </summary>
        /// <returns>
        /// Retourne :
        /// - Result.Ok si tout se passe bien.
        /// - Result.Fail si une erreur est survenue.
        /// </returns>
        public async Task<Result> WriteToFileAsync(string path)
        {
            try
            {
                // The path is checked before anything is opened, so a null or empty path gives a
                // Fail instead of an exception.
                if (String.IsNullOrEmpty(path))
                {
                    return Result.Fail(DataConstants.DATAMNG_INVALID_FILENAME);
                }

                // FileMode.Create truncates an existing file, so a shorter new content leaves no
                // trailing bytes from an older, longer one.
                using (StreamWriter newTask = new StreamWriter(path, new FileStreamOptions() { Access = FileAccess.Write, Mode = FileMode.Create }))
                {
                    // The whole object is serialized to one string before writing, so a
                    // serialization error throws before any text is written, though Create has
                    // already emptied the file.
                    await newTask.WriteAsync(StringXml<PersistantDataManagerInfo>.SerializeWithDataContract(this, false));
                }

                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }
        #endregion public methods
    }
}
