using System;

using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Helpers;
using LorroRix.StaticData;

namespace LorroRix.DataStream.Impl;

/// <summary>
/// Diese Klasse erzeugt alle möglichen DataStream Implementierungen.
/// </summary>
public class DataStreamFactory : IDataStreamFactory
{
	/// <summary>
	/// Erzeugt auf Basis des übergebenen DataStreamConfig eine konkrete Implementierung
	/// eines Datenstreams.
	/// </summary>
	/// <param name="dataStreamConfig">
	/// Konfiguration des Datenstreams.
	/// </param>
	/// <param name="ev">
	/// Das Event, für das der DataStream erzeugt wird.
	/// </param>
	/// <param name="session">
	/// Die Session, für die der DataStream erzeugt wird
	/// </param>
	/// <param name="raceStart">
	/// Der RaceStart, für den der DataStream erzeugt wird.
	/// </param>
	/// <param name="instanceId">
	/// Konstanter Schlüssel des Timings. 
	/// </param>
	/// <param name="mdl">
	/// Datenmodell der Anwendung.
	/// </param>
	/// <returns></returns>
	public IDataStream CreateDataStream(IDataStreamConfig dataStreamConfig, Event ev, Session session, RaceItem raceStart, Guid instanceId, ILorroRixModel mdl)
	{
		// A missing configuration yields no stream rather than an exception, so callers must
		// handle null.
		if (dataStreamConfig is null)
			return null;

		// Every unknown or NULL stream type also ends in null; a new provider needs its own case
		// here.
		switch (dataStreamConfig.DataStreamType)
		{
			case EDataStream.Not_Defined:
				return null;

			case EDataStream.Tsl_Timing:
				// Only the TSL stream receives the license flag, read once at creation time.
				return new TslTiming.TslTimingDataStream(dataStreamConfig, ev, session, raceStart, IsFensatixLicense(), instanceId, mdl);

			case EDataStream.AlKamelV2:
				return new AlKamelV2.AlKamelV2DataStream(dataStreamConfig, ev, session, raceStart, instanceId, mdl);

			case EDataStream.SwissTiming:
				return new SwissTiming.SwissTimingDataStream(dataStreamConfig, ev, session, raceStart, instanceId, mdl);

			case EDataStream.Tsl_Timing_Official:
				return new TslTimingOfficial.TslTimingOfficialDataStream(dataStreamConfig, ev, session, raceStart, instanceId, mdl);

			default:
				return null;
		}

	}
	/// <summary>
	/// Reads the license singleton on every call, so the flag reflects the license at the moment of
	/// creation.
	/// </summary>
	private bool IsFensatixLicense()
	{
		return LicenseInformation.Instance.IsWrxLicense;
	}
}
