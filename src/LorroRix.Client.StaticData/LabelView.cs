/*
 * Gathers the string labels that identify forms and views, one constant per screen, with each
 * value spelling out exactly its own constant name.
 */
namespace LorroRix.Client.StaticData
{
	/// <summary>
	/// Being const, these strings are copied into each assembly that uses them at compile time, so
	/// a changed value reaches that assembly only once it is rebuilt.
	/// </summary>
	public static class LabelView
	{
		/// <summary>
		/// The @ verbatim prefix changes nothing here, as no label contains a backslash or quote.
		/// </summary>
		public const string WaitingForm = @"WaitingForm";
		/// <summary>
		/// Apart from WaitingForm, FtpBrowser and the three Edit labels, every label starts with
		/// View.
		/// </summary>
		public const string EditEvent = @"EditEvent";
		public const string EditSession = @"EditSession";
		public const string ViewCurrentInfo = @"ViewCurrentInfo";
		public const string EditDataStreamConfig = @"EditDataStreamConfig";
        public const string ViewLeaderBoard = @"ViewLeaderBoard";
        public const string ViewReplayerLogs = @"ViewReplayerLogs";
		public const string ViewLiveGaps = @"ViewLiveGaps";
		public const string ViewEditCar = @"ViewEditCar";
		public const string ViewEditTrack = @"ViewEditTrack";
		public const string ViewLiveTrack = @"ViewLiveTrack";
		public const string ViewVideoPlayer = @"ViewVideoPlayer";
		/// <summary>
		/// The grid, graph and speed views pair by name with builder keys in LabelServiceClient,
		/// such as ViewGridLaps with GridLapDataSourceBuilder and ViewStintGraph with
		/// StintGraphDataSourceBuilder.
		/// </summary>
		public const string ViewGridLaps = @"ViewGridLaps";
		public const string ViewGridStints = @"ViewGridStints";
        public const string ViewRaceStatistics = @"ViewRaceStatistics";
        public const string ViewGridDrivingTimes = @"ViewGridDrivingTimes";
        public const string ViewStrategy = @"ViewStrategy";
        public const string ViewImportTimingReport = @"ViewImportTimingReport";
		public const string ViewLaptimeGraph = @"ViewLaptimeGraph";
		public const string ViewGapGraph = @"ViewGapGraph";
		public const string ViewRaceMessages = @"ViewRaceMessages";
		public const string ViewCustomView = @"ViewCustomView";
		public const string ViewEditServerConfig = @"ViewEditServerConfig";
		public const string ViewInstantSpeedCompare = @"ViewInstantSpeedCompare";
		public const string ViewSelectInstantSpeedCars = @"ViewSelectInstantSpeedCars";
		public const string ViewEditGpsPosition = @"ViewEditGpsPosition";
		public const string ViewAudioPlayer = @"ViewAudioPlayer";
		public const string ViewTryReconnect = @"ViewTryReconnect";
		public const string ViewLapDetail = @"ViewLapDetail";
		public const string ViewTrajectory = @"ViewTrajectory";
		public const string ViewScheduler = @"ViewScheduler";
		public const string ViewEditSchedulerOptions = @"ViewEditSchedulerOptions";
		public const string ViewTextMessages = @"ViewTextMessages";
		public const string ViewEditTextMessage = @"ViewEditTextMessage";
		public const string ViewEditClass = @"ViewEditClass";
		public const string ViewExportSpeed = @"ViewExportSpeed";
		public const string ViewStrategyEngineLogs = @"ViewStrategyEngineLogs";
		public const string ViewRaceItems = @"ViewRaceItems";
		public const string ViewStintGraph = @"ViewStintGraph";
		public const string FtpBrowser = @"FtpBrowser";
		public const string ViewMediaControl = @"ViewMediaControl";
		public const string ViewPitBoard = @"ViewPitBoard";
		public const string ViewEditPitBoard = @"ViewEditPitBoard";
		public const string ViewLoadEventsFromFile = @"ViewLoadEventsFromFile";
		public const string ViewEditLap = @"ViewEditLap";
		public const string ViewReporting = @"ViewReporting";
        /// <summary>
        /// All values are distinct, and a new label reusing an existing string could not be told
        /// apart from it by value.
        /// </summary>
        public const string ViewGenerateReport = @"ViewGenerateReport";
    }
}
