using Atom.Core;
using Atom.Network.Communication.Rpc;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Atom.Network.Rpc
{
	/// <summary>
	/// Message générique servis comme base à la majorité des échanges réseau.
	/// </summary>
	/// <typeparam name="TA">Argument</typeparam>
	/// <typeparam name="TR">Résultat</typeparam>
	[DataContract]
	public abstract class Message<TA, TR> : IMessage
    {
		#region Fields

		private TA _arg;
		private TR _result;
		private PropagationType _propagation;
		private string _server;

		private ClientCredentials _client;

		// Status d'autorisation de l'appelant (voir AutorizationStatus)
		private int _autorizationLevel;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Only this constructor sets IsLogged to true; messages built with the parameterless one
		/// are not logged.
		/// </summary>
		protected Message(TA arg)
			: this()
		{
			_arg = arg;
			IsLogged = true;
		}

		protected Message()
		{
			IsDelayedTask = false;
			DelayedTaskPriority = 0;

			// Default warning threshold of 30 s for server execution;
			// DisableMaxExecutionTimeMonitoring sets it to null.
			MaxExecutionTimeExpected = TimeSpan.FromSeconds(30);

			MeasurePoints = new MsgMeasurePoints();
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// The Order values fix the serialized field order, so new members must take new numbers
		/// instead of renumbering.
		/// </summary>
		[DataMember(Order = 1)]
		public TA Arg
		{
			get { return _arg; }
            set { _arg = value; }
        }

		[DataMember(Order = 2)]
		public TR Result
		{
			get { return _result; }
            set { _result = value; }
		}

		[DataMember(Order = 3)]
		public PropagationType Propagation
		{
			get { return _propagation; }
			protected set { _propagation = value; }
		}

		[DataMember(Order = 4)]
		public string Server
		{
			get { return _server; }
            set { _server = value; }
		}

		#region Client

		[DataMember(Order = 5)]
        public ClientCredentials Client
        {
            get { return _client; }
            set { _client = value; }
        }

		[DataMember(Order = 6)]
		public int AutorizationLevel
		{
			get { return _autorizationLevel; }
			protected set { _autorizationLevel = value; }
		}

		#endregion Client

		[DataMember(Order = 7)]
		public bool IsDelayedTask { get; set; }

		[DataMember(Order = 8)]
		public int DelayedTaskPriority { get; set; }

		[DataMember(Order = 9)]
		public Guid MsgId { get; protected set; }

		/// <summary>
		/// Not a DataMember, so it is not carried across serialization and each side must set it.
		/// </summary>
		public int MsgReceiveId { get; set; }

		#region IsStreamingMessage

		/// <summary>
		/// Si True, le message ne sera pas transmis en bloc, 
		/// mais fragmenté en plusieurs morceaux auprès
		/// des interfaces et PipeClient/Server
		/// </summary>
		[DataMember(Order = 10)]
		public bool IsStreamingMessage { get; protected set; }

		/// <summary>
		/// Taille du fragment de message //
		/// Applicable sur le MessageRaw
		/// </summary>
		[DataMember(Order = 11)]
		public int StreamingPacketSize { get; protected set; }

		/// <summary>
		/// Permet de forcer le mode streaming si la taille sérialisée du message dépasse
		/// la valeur indiquée
		/// </summary>
		[DataMember(Order = 12)]
		public int StreamingSizeTrigger { get; protected set; }

		#endregion IsStreamingMessage

		#region IsCachableMessage

		/// <summary>
		/// >=0 : CacheTime en secondes,
		/// -1 : CacheTime = pas de limite
		/// </summary>
		[DataMember(Order = 13)]
        public int CacheLifeTime { get; protected set; }

		/// <summary>
		/// Stays null until CreateCacheKey is called; the cache uses it as its dictionary key.
		/// </summary>
		public string CacheKey { get; private set; }

		/// <summary>
		/// Index de la valeur du cache en supplément de MsgId
		/// </summary>
		public virtual string CacheArgKey
		{
			// Returns empty by default, so every instance of a type shares one cache entry unless
			// a subclass adds its argument here.
			get { return string.Empty; }
		}

        #endregion IsCachableMessage

        /// <summary>
        /// Indique si le message doit être loggé ou non dans le log du serveur,
        /// voir la classe ClientRequestLog pour plus d'info.
        /// </summary>
        [DataMember(Order = 14)]
        public bool IsLogged { get; protected set; }

		[DataMember(Order = 15)]
		public CacheAccess CacheAction { get; protected set; }

		[DataMember(Order = 16)]
		public IEnumerable<string> CacheDataContexts { get; protected set; }

		#region Pour les propriétés non sérialisables en mode Bin

		/// <summary>
		/// Checks null only, so for a value type TR it is always true.
		/// </summary>
		public bool HasResult
		{
			get { return (_result != null); }
		}

		/// <summary>
		/// Plafond d'alerte sur l'exécution de la requête issue
		/// du message, elle est mentionnée mais ne déclenche pas le timeout côté client,
		/// Nécessaire pour surveiller les opération trop longues côté serveur.
		/// </summary>
		[DataMember(Order = 17)]
		public TimeSpan? MaxExecutionTimeExpected { get; protected set; }

		public bool IsResultSettedFromCache { get; private set; }

		public TimeSpan CacheAccessTime { get; private set; }

		public MsgMeasurePoints MeasurePoints { get; private set; }

		#endregion Pour les propriétés non sérialisables en mode Bin

		#endregion Properties

		#region Public methods

		public void InitMeasurePoints()
		{
			if (MeasurePoints == null)
			{
				MeasurePoints = new MsgMeasurePoints();
			}
		}

		public override string ToString()
		{
			return String.Empty;
		}

		/// <summary>
		/// Méthode principalement utilisé par le cache
		/// </summary>
		/// <param name="msg">le message à tester</param>
		/// <returns>True si le message testé est strictement le même,
		/// Attention, tout le message est pris en compte, il est judicieux
		/// de ne conserver que ce qui parle réellement en tant que paramètre</returns>
		public virtual bool IsSameArgument(IMessage msg)
		{
			// Returns false by default, so no two messages count as equal unless a subclass
			// overrides this.
			return false;
		}

		public void ResetResult()
		{
			if (_result != null)
			{
				_result = default(TR);
			}
		}

		public void ResetArgs()
		{
			if (_arg != null)
			{
				_arg = default(TA);
			}
		}

		public object GetObjResult()
		{
			return _result;
		}

		/// <summary>
		/// A value of the wrong type is ignored, yet the message is still flagged as served from
		/// the cache.
		/// </summary>
		public void SetObjResultFromCache(object objResult, TimeSpan cacheAccessTime)
		{
			if (objResult is TR)
			{
				_result = (TR)objResult;
			}

			IsResultSettedFromCache = true;
			CacheAccessTime = cacheAccessTime;
		}

		public void CreateCacheKey()
		{
			// Example: type OrderRmMsg with CacheArgKey "42" gives "OrderRmMsg_42".
			CacheKey = GetType().Name + "_" + CacheArgKey;
		}

		public string GetFormattedMsgLogHeader()
		{
			var msgName = GetType().Name.Replace("RmMsg", string.Empty);
			// Pads the id to 9 digits and the name to 40 characters so log columns line up, e.g.
			// "ID:000000123 Order".
			return $"ID:{MsgReceiveId.ToString("000000000")} {msgName.PadRight(40)}";
		}

		public Result<StreamingMessageResult> GetStreamingMessageResult()
		{
			StreamingMessageResult smr = _result as StreamingMessageResult;
			return (smr == null) ? Atom.Core.Result.Fail<StreamingMessageResult>("Not a StreamingMessageResult")
								 : Atom.Core.Result.Ok(smr);
		}

		public string GetClientInfosFormattedLog()
		{
			if (Client == null)
			{
				return $"MsgId[{MsgId}] - Unknown Client";
			}

			var computerName = Client.VersionClient ?? string.Empty;
			var hostName = Client.HostName ?? string.Empty;
			// Falls back to the numeric client id when there is no user name.
			var userName = Client.UserName ?? Client.IdClient.ToString();

            return $"MsgId[{MsgId}] - {hostName}\\{userName}\\{computerName}";
		}

        protected void DisableMaxExecutionTimeMonitoring()
        {
            MaxExecutionTimeExpected = null;
        }

        #endregion Public methods
    }
}
