/*
 * Holds string keys for a web API host entry and nine data source builders covering grids, speeds
 * and graphs, with each value equal to its constant name.
 */
namespace LorroRix.Client.StaticData
{
	public static class LabelServiceClient
	{
		public const string LorroRixWebApiHost = "LorroRixWebApiHost";
		/// <summary>
		/// Editing a string changes the key itself, while code that names the constant still
		/// compiles unchanged.
		/// </summary>
		public const string GridLapDataSourceBuilder = "GridLapDataSourceBuilder";
		public const string GridStintDataSourceBuilder = "GridStintDataSourceBuilder";
		public const string GridRaceStatisticsDataSourceBuilder = "GridRaceStatisticsDataSourceBuilder";
		public const string GridDrivingTimesDataSourceBuilder = "GridDrivingTimesDataSourceBuilder";
		public const string GridLeaderboardDataSourceBuilder = "GridLeaderboardDataSourceBuilder";
		public const string InstantSpeedsDataSourceBuilder = "InstantSpeedsDataSourceBuilder";
		public const string LaptimeGraphDataSourceBuilder = "LaptimeGraphDataSourceBuilder";
		public const string GapGraphDataSourceBuilder = "GapGraphDataSourceBuilder";
		public const string StintGraphDataSourceBuilder = "StintGraphDataSourceBuilder";
	}
}
