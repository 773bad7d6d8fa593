namespace LorroRix.Client.StaticData
{
	public enum EConnectionMode
	{
		/// <summary>
		/// Values are numbered explicitly, so adding a member will not shift existing values.
		/// </summary>
		StandAlone = 0,
		Remote = 1,
		ClientServer = 2,

		// Names the start-up and services use: StandAlone has the server in this process without
		// network, Remote connects to a server elsewhere, ClientServer hosts the server for others.
		Standalone = StandAlone, Simulated = StandAlone, localMode = StandAlone, View = StandAlone, StrategyEngine = StandAlone,
		Connected = Remote, Tcp = Remote, remoteMode = Remote, Client = Remote, Online = Remote, WAN = Remote, Proxy = Remote,
		LocalHost = ClientServer, Local = ClientServer, mainMode = ClientServer
	}
}
