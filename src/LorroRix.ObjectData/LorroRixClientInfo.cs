/*
 * Captures a point-in-time copy of one client's identity and traffic counters from an RPC
 * ClientInfo so it can be sent through a DataContract serializer. The constructor copies every
 * value once. After that, the traffic metrics are read-only and change only through a new instance
 * or deserialization. Identity strings and the id are serialized through their properties and the
 * metrics through their private fields, under short wire names ordered 1 to 9.
 */
namespace LorroRix.ObjectData
{
	using System;
	using System.Runtime.Serialization;
	using Atom.Network.Rpc;

	/// <summary>
	/// Represent a state of a client at a moment. Contains metrics for the connection
	/// </summary>
	[DataContract]
	public class LorroRixClientInfo : ICloneable
	{
		#region private fields
		private Guid _idClient;
		private string _userName;
		private string _hostName;
		private string _login;
		private string _versionClient;
		/// <summary>
		/// Serialized from the field because the matching property has no setter; the short names
		/// DOC, SCMC, CSMC and SCR are the wire names, so renaming them breaks compatibility with
		/// whatever reads this data.
		/// </summary>
		[DataMember(Order = 5, Name = "DOC")]
		private DateTime _dateOfConnexion;
		[DataMember(Order = 6, Name = "SCMC")]
		private int _serverToClientMsgCount = 0;
		[DataMember(Order = 7, Name = "CSMC")]
		private int _clientToServerMsgCount = 0;
		[DataMember(Order = 8, Name = "SCR")]
		private double _serverToClientRate = 0;
		#endregion
		#region Constructor
		public LorroRixClientInfo() { } // For Serialization
		/// <summary>
		/// A null client fails on the first member access with a NullReferenceException; nothing is
		/// validated or converted, each value is taken as is.
		/// </summary>
		public LorroRixClientInfo(ClientInfo client)
		{
			_idClient = client.IdClient;
			_userName = client.UserName;
			_hostName = client.HostMachine;
			_login = client.UserLogin;
			_dateOfConnexion = client.ConnectionTime;
			_serverToClientMsgCount = client.ServerToClientMsgCount;
			_clientToServerMsgCount = client.ClientToServerMsgCount;
			_serverToClientRate = client.ServerToClientRate;
			_versionClient = client.VersionClient;
		}
		#endregion
		#region Public properties

		[DataMember(Order = 9, Name = "ID")]
		public Guid IdClient
		{
			get { return _idClient; }
			set { _idClient = value; }
		}
		[DataMember(Order = 1, Name = "LO")]
		public string Login
		{
			get { return _login; }
			set { _login = value; }
		}

		public DateTime DateOfConnexion
		{
			get { return _dateOfConnexion; }
		}

		public int ServerToClientMsgCount
		{
			get { return _serverToClientMsgCount; }
		}

		public int ClientToServerMsgCount
		{
			get { return _clientToServerMsgCount; }
		}

		public double ServerToClientRate
		{
			get { return _serverToClientRate; }
		}

		[DataMember(Order = 2, Name = "UN")]
		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		[DataMember(Order = 3, Name = "HN")]
		public string HostName
		{
			get { return _hostName; }
			set { _hostName = value; }
		}

		[DataMember(Order = 4, Name = "VC")]
		public string VersionClient
		{
			get { return _versionClient; }
			set { _versionClient = value; }
		}

		#endregion
		#region Methods 
		/// <summary>
		/// Clone the current instance
		/// </summary>
		/// <returns>a clone of the current instance</returns>
		public object Clone()
		{
			// Field-by-field copy; the string fields are shared between original and clone, which
			// is harmless because strings are immutable.
			return new LorroRixClientInfo
			{
				_idClient = this._idClient,
				_login = this._login,
				_dateOfConnexion = this.DateOfConnexion,
				_serverToClientMsgCount = this.ServerToClientMsgCount,
				_clientToServerMsgCount = this.ClientToServerMsgCount,
				_serverToClientRate = this.ServerToClientRate,
				_userName = this._userName,
				_hostName = this._hostName,
				_versionClient = this._versionClient
			};
		}

		#endregion
	}
}
