using System;

namespace LorroRix.Client.StaticData
{
	// Can't change any value in this enum due to server compatibility
	// ***KeepOrderForModal (MUST be Kept IN THAT ORDER for Datarow data bidning**
	// be carefull when modifing note that there is a server equivalent that must be kept in sync for compatibility
	[Flags]
	public enum LeaderType
	{
		/// <summary>
		/// Flags, so a car can be both race leader and class leader, giving 3.
		/// </summary>
		None = 0,
		RaceLeader = 1,
		ClassLeader = 2,
	}
}
