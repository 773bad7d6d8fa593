using System;

namespace LorroRix.Client.StaticData
{
	// Can't change any value in this enum due to server compatibility
	[Flags]
	public enum FollowingCarMode
	{
		/// <summary>
		/// Flag values are powers of two, so one car can hold several roles at once.
		/// </summary>
		None = 0,
		WatchedCar = 1,
		EnemyCar = 2,
		MyCar = 4,
		FollowedCar = 8,
	}
}
