namespace Atom.Mvp.DataManager
{
	/// <summary>
	/// PersistantDataManagerConfig
	/// </summary>
	public class PersistantDataManagerConfig
	{
		#region Private fields
		/// <summary>
		/// Set only by the constructors: true with a service, false without.
		/// </summary>
		private bool canAskDeltaFromServer;

		/// <summary>
		/// DataType
		/// </summary>
		public string DataType { get; private set; }
		/// <summary>
		/// ExpirationDuration
		/// </summary>
		public int ExpirationDuration { get; private set; }
		/// <summary>
		/// DataManager
		/// </summary>
		public IPersistantDataManager DataManager { get; private set; }
		/// <summary>
		/// Service
		/// </summary>
		public IPersistantDataManagerService Service { get; private set; }
		#endregion

		#region Public properties
		/// <summary>
		/// CanAskDeltaFromServer
		/// </summary>
		public bool CanAskDeltaFromServer
		{
			get
			{
				return canAskDeltaFromServer;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="dataType">Type de donnée</param>
		/// <param name="expirationDuration">Durée de vie du cache en minute</param>
		/// <param name="dataManager">Data des données via le données en cache ou via un service web</param>
		/// <param name="service">Service web appelé en cas de récupération de données depuis le serveur</param>
		public PersistantDataManagerConfig(string dataType, int expirationDuration, IPersistantDataManager dataManager, IPersistantDataManagerService service)
		{
			DataType = dataType;
			ExpirationDuration = expirationDuration;
			DataManager = dataManager;
			Service = service;
			canAskDeltaFromServer = true;
		}

		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="dataType"></param>
		/// <param name="expirationDuration"></param>
		/// <param name="dataManager"></param>
		public PersistantDataManagerConfig(string dataType, int expirationDuration, IPersistantDataManager dataManager)
		{
			DataType = dataType;
			ExpirationDuration = expirationDuration;
			DataManager = dataManager;
			canAskDeltaFromServer = false;
		}
		#endregion

		/// <summary>
		/// IsValid
		/// </summary>
		public bool IsValid
		{
			get
			{
				// Valid only with a positive duration and a data manager, plus a service when
				// deltas may be asked from the server; the three-argument constructor never needs
				// a service.
				return ExpirationDuration > 0 && DataManager != null &&
					((!CanAskDeltaFromServer) || (CanAskDeltaFromServer && Service != null));
			}
		}
	}
}
