using System;

using NLog;

using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Helpers;
using LorroRix.StaticData;

namespace LorroRix.DataStream.Impl;

/// <summary>
/// This class generate the correct Replayer by the EDataStream.
/// </summary>
public class ReplayerFactory : IReplayerFactory
{
	/// <summary>
	/// Creates a replayer by the given DataStream configuration
	/// </summary>
	/// <param name="replayerType">Type of the datastream that had been recorded</param>
	/// <param name="dataStreamConfig">DataStreamConfiguration.</param>
	/// <param name="ev">The event for that we create the replayer</param>
	/// <param name="session">The session within the event for that we create the replayer</param>
	/// <param name="raceStart">The racestart for that we create the replayer</param>
	/// <param name="instanceId">the identifier, received be the timing server.</param>
	/// <param name="convertPassingToCurrentTimeOfTheDay">True if the data should get played on the current time of the day, false if the timestamps should be played as they are (e.g.0.-2.)</param>
	/// <param name="mdl">Der DataModel</param>
	/// <returns></returns>
	public IReplayer CreateReplayer(
		EDataStream replayerType,
		IDataStreamConfig dataStreamConfig,
		Event ev,
		Session session,
		RaceItem raceStart,
		Guid instanceId,
		bool convertPassingToCurrentTimeOfTheDay,
		ILorroRixModel mdl)
	{
		// NULL and unknown types fall through to the null return below.
		switch (replayerType)
		{
			case EDataStream.Not_Defined:
				break;

			case EDataStream.Tsl_Timing:
				// The TSL replayer alone takes the license flag and no data stream configuration.
				return new TslTiming.TslTimingReplayer(
					ev,
					session,
					raceStart,
					IsFensatixLicense(),
					convertPassingToCurrentTimeOfTheDay,
					mdl,
					instanceId);

			case EDataStream.AlKamelV2:
				return new AlKamelV2.AlKamelV2Replayer(
					dataStreamConfig,
					ev,
					session,
					raceStart,
					convertPassingToCurrentTimeOfTheDay,
					mdl,
					instanceId);

			case EDataStream.SwissTiming:
				return new SwissTiming.SwissTimingReplayer(
					dataStreamConfig,
					ev,
					session,
					raceStart,
					convertPassingToCurrentTimeOfTheDay,
					mdl,
					instanceId);

			case EDataStream.Tsl_Timing_Official:
				return new TslTimingOfficial.TslTimingOfficialReplayer(
					dataStreamConfig,
					ev,
					session,
					raceStart,
					convertPassingToCurrentTimeOfTheDay,
					mdl,
					instanceId);
		}

		return null;
	}

	/// <summary>
	/// Creates the replayer with timing server.
	/// </summary>
	/// <returns>The replayer with timing server.</returns>
	/// <param name="replayerType">Replayer type.</param>
	/// <param name="dataStreamConfig">Data stream config.</param>
	/// <param name="ev">Ev.</param>
	/// <param name="session">Session.</param>
	/// <param name="raceStart">Race start.</param>
	/// <param name="instanceId">Instance identifier.</param>
	/// <param name="mdl">Data model.</param>
	public IReplayerWithTimingServer CreateReplayerWithServer(
		EDataStream replayerType,
		IDataStreamConfig dataStreamConfig,
		Event ev,
		Session session,
		RaceItem raceStart,
		Guid instanceId,
		ILorroRixModel mdl)
	{
		// TSL_TIMING has no server-backed replayer and yields null.
		switch (replayerType)
		{
			case EDataStream.AlKamelV2:
				return new AlKamelV2.AlKamelV2ReplayerWithTimingServer(
					dataStreamConfig,
					ev,
					session,
					raceStart,
					mdl,
					instanceId);

			case EDataStream.SwissTiming:
				return new SwissTiming.SwissTimingReplayerWithTimingServer(
					dataStreamConfig,
					ev,
					session,
					raceStart,
					mdl,
					instanceId);

			case EDataStream.Tsl_Timing_Official:
				return new TslTimingOfficial.TslTimingOfficialReplayerWithTimingServer(
					dataStreamConfig,
					ev,
					session,
					raceStart,
					mdl,
					instanceId);
		}

		return null;
	}

	/// <summary>
	/// Creates the timing server.
	/// </summary>
	/// <returns>The timing server.</returns>
	/// <param name="replayerType">Replayer type.</param>
	/// <param name="timingClient">Timing client.</param>
	/// <param name="dataStreamConfig">Data stream config.</param>
	/// <param name="logger">Logger.</param>
	public ITimingServer CreateTimingServer(
		EDataStream replayerType,
		ITimingClient timingClient,
		IDataStreamConfig dataStreamConfig,
		Logger logger)
	{
		switch (replayerType)
		{
			case EDataStream.AlKamelV2:
				// The config must be an AlKamelV2Config; any other type becomes null here and the
				// property access throws.
				AlKamelV2Config alKamelV2Config = dataStreamConfig as AlKamelV2Config;

				// Lines end with CRLF and SSL is used unless disabled in the config; 60000 is
				// passed as the sixth argument.
				return new TimingServer.TcpTimingServer(
					timingClient,
					alKamelV2Config.ServerPortNumber,
					!alKamelV2Config.DisableSSL,
					"\r\n",
					60000,
					true,
					TimingServer.TcpTimingServer.EndOfFileSearch.NR, logger);

			case EDataStream.SwissTiming:
				// Swiss Timing is served through an FTP-style server that receives its whole
				// config.
				return new TimingServer.FakeFtpTimingServer(
					timingClient,
					dataStreamConfig as SwissTimingConfig,
					logger);

			case EDataStream.Tsl_Timing_Official:
				// A config of the wrong type also fails at the port access below.
				TslTimingOfficialConfig tslFtpConfig = dataStreamConfig as TslTimingOfficialConfig;

				// This server never uses SSL and splits on a bare CR, matching the R end-of-file
				// search.
				return new TimingServer.TcpTimingServer(
					timingClient,
					tslFtpConfig.ServerPortNumber,
					false,
					"\r",
					60000,
					false,
					TimingServer.TcpTimingServer.EndOfFileSearch.R, logger);
		}
		// Types without a local server, including TSL_TIMING, return null.
		return null;
	}
	private bool IsFensatixLicense()
	{
		return LicenseInformation.Instance.IsWrxLicense;
	}
}
