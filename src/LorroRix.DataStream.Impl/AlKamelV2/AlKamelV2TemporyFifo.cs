/*
 * Buffers timing, pit, sector, GPS, telemetry and track-limit records for each participant until a
 * consumer drains them. Each record kind has its own dictionary keyed by participant string. Each
 * key maps to a list of records in the order the Add calls arrived, mostly paired with the receive
 * time the caller passes in. Add methods drop null records or records with no participant, then
 * create or extend that participant's list. Get methods hand back the whole list and remove the
 * key, so each record is returned at most once and later adds start a new list. A Get for a
 * participant with nothing buffered returns null rather than an empty sequence.
 */
using LorroRix.DataStream.Impl.AlKamelV2.DataModel;
using System;
using System.Collections.Generic;

namespace LorroRix.DataStream.Impl.AlKamelV2;

public class AlKamelV2TemporyFifo
{



	#region Fields


	/// <summary>
	/// Each record type gets its own map from participant to a list of (receive time, record)
	/// pairs, kept in call order rather than sorted by time; a participant key exists only while it
	/// has buffered records.
	/// </summary>
	private Dictionary<string, List<KeyValuePair<DateTime, TimingAnalysisLaps>>>? _timingAnalysisLapsFifo;
	private Dictionary<string, List<KeyValuePair<DateTime, TimingAnalysisPitIns>>>? _timingAnalysisPitInsFifo;
	private Dictionary<string, List<KeyValuePair<DateTime, TimingAnalysisPitOuts>>>? _timingAnalysisPitOutsFifo;
	private Dictionary<string, List<KeyValuePair<DateTime, TimingLiveEventsSector>>>? _timingLiveEventsSectorFifo;
	private Dictionary<string, List<KeyValuePair<DateTime, TimingLiveEventsSection>>>? _timingLiveEventsSectionFifo;
	private Dictionary<string, List<KeyValuePair<DateTime, TimingLiveEventsTopSpeed>>>? _timingLiveEventsTopSpeedFifo;
	private Dictionary<string, List<KeyValuePair<DateTime, TimingLiveEventsFL>>>? _timingLiveEventsFLFifo;
	private Dictionary<string, List<KeyValuePair<DateTime, TimingLiveEventsPitIn>>>? _timingLiveEventsPitInFifo;
	private Dictionary<string, List<KeyValuePair<DateTime, TimingLiveEventsPitOut>>>? _timingLiveEventsPitOutFifo;
	/// <summary>
	/// GPS entries carry no receive time: each pair stores the participant key again next to the
	/// record, so the key is repeated once per entry.
	/// </summary>
	private Dictionary<string, List<KeyValuePair<string, RGpsTemp>>>? _rGpsFifo;

	/// <summary>
	/// Telemetry entries are named tuples of receive time, participant and event, with the
	/// participant repeated in every entry as in the GPS list.
	/// </summary>
	private Dictionary<string, List<(DateTime Time, string Participant, TelemEvent Event)>>? _telemEventFifo;



	#endregion



	/// <summary>
	/// Same per-participant list layout as the timing maps; filled by AddTimingSessionTrackLimit
	/// and drained by GetTimingSessionTrackLimits.
	/// </summary>
	private Dictionary<string, List<KeyValuePair<DateTime, TimingSessionTrackLimit>>>? _timingSessionTrackLimitFifo;



	#region Constructor


	/// <summary>
	/// Creates every map empty so the Add and Get methods can dereference them without null checks;
	/// no other code assigns these fields.
	/// </summary>
	public AlKamelV2TemporyFifo()
	{
		_timingAnalysisLapsFifo = [];
		_timingAnalysisPitInsFifo = [];
		_timingAnalysisPitOutsFifo = [];
		_timingLiveEventsSectorFifo = [];
		_timingLiveEventsSectionFifo = [];
		_timingLiveEventsTopSpeedFifo = [];
		_timingLiveEventsFLFifo = [];
		_timingLiveEventsPitInFifo = [];
		_timingLiveEventsPitOutFifo = [];
		_rGpsFifo = [];
		_telemEventFifo = [];
		_timingSessionTrackLimitFifo = [];
	}

	#endregion



	#region Public Methods


	/// <summary>
	/// Buffers one lap record under its own Participant value. Duplicates are not detected: adding
	/// the same record twice stores two entries, and a Get returns them in call order, e.g. adds
	/// stamped 10:00:01 then 10:00:00 come back in that order.
	/// </summary>
	public void AddAnalysisLaps(DateTime receivedTimeUtc, TimingAnalysisLaps analysisLaps)
	{
		// Null records and records with a null or empty Participant are dropped silently, since
		// there is no key to file them under.
		if (analysisLaps == null || string.IsNullOrEmpty(analysisLaps.Participant) == true)
		{
			return;
		}

		string participant = analysisLaps.Participant;

		// The first record for a participant creates its list holding that single entry; later
		// ones append, so a stored list is never empty.
		if (_timingAnalysisLapsFifo!.ContainsKey(participant) == false)
		{
			_timingAnalysisLapsFifo[participant] = [new KeyValuePair<DateTime, TimingAnalysisLaps>(receivedTimeUtc, analysisLaps)];
		}
		else
		{
			_timingAnalysisLapsFifo[participant].Add(new KeyValuePair<DateTime, TimingAnalysisLaps>(receivedTimeUtc, analysisLaps));
		}
	}

	/// <summary>
	/// Same filtering and create-or-append steps as AddAnalysisLaps, applied to the pit-in map; the
	/// other timing Add methods below repeat this pattern for their own maps.
	/// </summary>
	public void AddAnalysisPitInsFifo(DateTime receivedTimeUtc, TimingAnalysisPitIns item)
	{
		if (item == null || string.IsNullOrEmpty(item.Participant) == true)
		{
			return;
		}

		string participant = item.Participant;

		if (_timingAnalysisPitInsFifo!.ContainsKey(participant) == false)
		{
			_timingAnalysisPitInsFifo[participant] = [new KeyValuePair<DateTime, TimingAnalysisPitIns>(receivedTimeUtc, item)];
		}
		else
		{
			_timingAnalysisPitInsFifo[participant].Add(new KeyValuePair<DateTime, TimingAnalysisPitIns>(receivedTimeUtc, item));
		}
	}

	public void AddAnalysisPitOutsFifo(DateTime receivedTimeUtc, TimingAnalysisPitOuts item)
	{
		if (item == null || string.IsNullOrEmpty(item.Participant) == true)
		{
			return;
		}

		string participant = item.Participant;

		if (_timingAnalysisPitOutsFifo!.ContainsKey(participant) == false)
		{
			_timingAnalysisPitOutsFifo[participant] = [new KeyValuePair<DateTime, TimingAnalysisPitOuts>(receivedTimeUtc, item)];
		}
		else
		{
			_timingAnalysisPitOutsFifo[participant].Add(new KeyValuePair<DateTime, TimingAnalysisPitOuts>(receivedTimeUtc, item));
		}
	}

	public void AddTimingLiveEventsSectorFifo(DateTime receivedTimeUtc, TimingLiveEventsSector item)
	{
		if (item == null || string.IsNullOrEmpty(item.Participant) == true)
		{
			return;
		}

		string participant = item.Participant;

		if (_timingLiveEventsSectorFifo!.ContainsKey(participant) == false)
		{
			_timingLiveEventsSectorFifo[participant] = [new KeyValuePair<DateTime, TimingLiveEventsSector>(receivedTimeUtc, item)];
		}
		else
		{
			_timingLiveEventsSectorFifo[participant].Add(new KeyValuePair<DateTime, TimingLiveEventsSector>(receivedTimeUtc, item));
		}
	}

	public void AddTimingLiveEventsSectionFifo(DateTime receivedTimeUtc, TimingLiveEventsSection item)
	{
		if (item == null || string.IsNullOrEmpty(item.Participant) == true)
		{
			return;
		}

		string participant = item.Participant;

		if (_timingLiveEventsSectionFifo!.ContainsKey(participant) == false)
		{
			_timingLiveEventsSectionFifo[participant] = [new KeyValuePair<DateTime, TimingLiveEventsSection>(receivedTimeUtc, item)];
		}
		else
		{
			_timingLiveEventsSectionFifo[participant].Add(new KeyValuePair<DateTime, TimingLiveEventsSection>(receivedTimeUtc, item));
		}
	}

	public void AddTimingLiveEventsTopSpeedFifo(DateTime receivedTimeUtc, TimingLiveEventsTopSpeed item)
	{
		if (item == null || string.IsNullOrEmpty(item.Participant) == true)
		{
			return;
		}

		string participant = item.Participant;

		if (_timingLiveEventsTopSpeedFifo!.ContainsKey(participant) == false)
		{
			_timingLiveEventsTopSpeedFifo[participant] = [new KeyValuePair<DateTime, TimingLiveEventsTopSpeed>(receivedTimeUtc, item)];
		}
		else
		{
			_timingLiveEventsTopSpeedFifo[participant].Add(new KeyValuePair<DateTime, TimingLiveEventsTopSpeed>(receivedTimeUtc, item));
		}
	}

	public void AddTimingLiveEventsFLFifo(DateTime receivedTimeUtc, TimingLiveEventsFL item)
	{
		if (item == null || string.IsNullOrEmpty(item.Participant) == true)
		{
			return;
		}

		string participant = item.Participant;

		if (_timingLiveEventsFLFifo!.ContainsKey(participant) == false)
		{
			_timingLiveEventsFLFifo[participant] = [new KeyValuePair<DateTime, TimingLiveEventsFL>(receivedTimeUtc, item)];
		}
		else
		{
			_timingLiveEventsFLFifo[participant].Add(new KeyValuePair<DateTime, TimingLiveEventsFL>(receivedTimeUtc, item));
		}
	}

	public void AddTimingLiveEventsPitInFifo(DateTime receivedTimeUtc, TimingLiveEventsPitIn item)
	{
		if (item == null || string.IsNullOrEmpty(item.Participant) == true)
		{
			return;
		}

		string participant = item.Participant;

		if (_timingLiveEventsPitInFifo!.ContainsKey(participant) == false)
		{
			_timingLiveEventsPitInFifo[participant] = [new KeyValuePair<DateTime, TimingLiveEventsPitIn>(receivedTimeUtc, item)];
		}
		else
		{
			_timingLiveEventsPitInFifo[participant].Add(new KeyValuePair<DateTime, TimingLiveEventsPitIn>(receivedTimeUtc, item));
		}
	}

	public void AddTimingLiveEventsPitOutFifo(DateTime receivedTimeUtc, TimingLiveEventsPitOut item)
	{
		if (item == null || string.IsNullOrEmpty(item.Participant) == true)
		{
			return;
		}

		string participant = item.Participant;

		if (_timingLiveEventsPitOutFifo!.ContainsKey(participant) == false)
		{
			_timingLiveEventsPitOutFifo[participant] = [new KeyValuePair<DateTime, TimingLiveEventsPitOut>(receivedTimeUtc, item)];
		}
		else
		{
			_timingLiveEventsPitOutFifo[participant].Add(new KeyValuePair<DateTime, TimingLiveEventsPitOut>(receivedTimeUtc, item));
		}
	}

	/// <summary>
	/// Unlike the timing Add methods, the participant comes from the pair's Key rather than from
	/// the record, and no receive time is stored. A pair with a null Value or a null or empty Key
	/// is ignored; KeyValuePair is a struct, so the pair itself can never be null.
	/// </summary>
	public void AddRGpsFifo(KeyValuePair<string, RGpsTemp> item)
	{
		if (item.Value == null || string.IsNullOrEmpty(item.Key) == true)
		{
			return;
		}

		string participant = item.Key;

		if (_rGpsFifo!.ContainsKey(participant) == false)
		{
			_rGpsFifo[participant] = [new KeyValuePair<string, RGpsTemp>(item.Key, item.Value)];
		}
		else
		{
			_rGpsFifo[participant].Add(new KeyValuePair<string, RGpsTemp>(item.Key, item.Value));
		}
	}

	/// <summary>
	/// Takes the participant from the pair's Key and stores it with the caller's receive time and
	/// the event as one tuple; null events and empty keys are skipped.
	/// </summary>
	public void AddTelemEventFifo(DateTime receivedTimeUtc, KeyValuePair<string, TelemEvent> item)
	{
		if (item.Value == null || string.IsNullOrEmpty(item.Key) == true)
		{
			return;
		}

		string participant = item.Key;

		if (_telemEventFifo!.ContainsKey(participant) == false)
		{
			_telemEventFifo[participant] = [(receivedTimeUtc, item.Key, item.Value)];
		}
		else
		{
			_telemEventFifo[participant].Add((receivedTimeUtc, item.Key, item.Value));
		}
	}

	/// <summary>
	/// Track-limit records are filtered and filed by their Participant in the same way as lap
	/// records.
	/// </summary>
	public void AddTimingSessionTrackLimit(DateTime receivedTimeUtc, TimingSessionTrackLimit trackLimits)
	{
		if (trackLimits == null || string.IsNullOrEmpty(trackLimits.Participant) == true)
		{
			return;
		}

		string participant = trackLimits.Participant;

		if (_timingSessionTrackLimitFifo!.ContainsKey(participant) == false)
		{
			_timingSessionTrackLimitFifo[participant] = [new KeyValuePair<DateTime, TimingSessionTrackLimit>(receivedTimeUtc, trackLimits)];
		}
		else
		{
			_timingSessionTrackLimitFifo[participant].Add(new KeyValuePair<DateTime, TimingSessionTrackLimit>(receivedTimeUtc, trackLimits));
		}
	}

	#endregion



	#region Getter Methods


	/// <summary>
	/// Drains one participant's track-limit buffer: the stored list is returned as is and its key
	/// removed, so a second call right after returns null until a new record is added. A null or
	/// empty participant returns null without touching the map.
	/// </summary>
	public IEnumerable<KeyValuePair<DateTime, TimingSessionTrackLimit>>? GetTimingSessionTrackLimits(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		// TryGetValue leaves limits null when the participant has nothing buffered, so that case
		// also yields null; callers must check for null rather than for an empty sequence.
		if (_timingSessionTrackLimitFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingSessionTrackLimit>>? limits))
		{
			_timingSessionTrackLimitFifo.Remove(participant);
		}

		// The buffer no longer refers to this list, so changes the caller makes to it do not
		// affect later buffering, which starts a fresh list.
		return limits;
	}

	/// <summary>
	/// Drains lap records for one participant in the order they were added; the other Get methods
	/// below work the same way on their own maps.
	/// </summary>
	public IEnumerable<KeyValuePair<DateTime, TimingAnalysisLaps>>? GetTimingAnalysisLaps(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_timingAnalysisLapsFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingAnalysisLaps>>? list))
		{
			_timingAnalysisLapsFifo.Remove(participant);
		}

		return list;
	}

	public IEnumerable<KeyValuePair<DateTime, TimingAnalysisPitIns>>? GetTimingAnalysisPitIns(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_timingAnalysisPitInsFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingAnalysisPitIns>>? list))
		{
			_timingAnalysisPitInsFifo.Remove(participant);
		}

		return list;
	}

	public IEnumerable<KeyValuePair<DateTime, TimingAnalysisPitOuts>>? GetTimingAnalysisPitOuts(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_timingAnalysisPitOutsFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingAnalysisPitOuts>>? list))
		{
			_timingAnalysisPitOutsFifo.Remove(participant);
		}

		return list;
	}

	public IEnumerable<KeyValuePair<DateTime, TimingLiveEventsSector>>? GetTimingLiveEventsSector(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_timingLiveEventsSectorFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingLiveEventsSector>>? list))
		{
			_timingLiveEventsSectorFifo.Remove(participant);
		}

		return list;
	}

	public IEnumerable<KeyValuePair<DateTime, TimingLiveEventsSection>>? GetTimingLiveEventsSection(string participant)
	{
		if (string.IsNullOrEmpty(participant))
		{
			return null;
		}

		if (_timingLiveEventsSectionFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingLiveEventsSection>>? list))
		{
			_timingLiveEventsSectionFifo.Remove(participant);
		}

		return list;
	}

	public IEnumerable<KeyValuePair<DateTime, TimingLiveEventsTopSpeed>>? GetTimingLiveEventsTopSpeed(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_timingLiveEventsTopSpeedFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingLiveEventsTopSpeed>>? list))
		{
			_timingLiveEventsTopSpeedFifo.Remove(participant);
		}

		return list;
	}

	public IEnumerable<KeyValuePair<DateTime, TimingLiveEventsFL>>? GetTimingLiveEventsFL(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_timingLiveEventsFLFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingLiveEventsFL>>? list))
		{
			_timingLiveEventsFLFifo.Remove(participant);
		}

		return list;
	}

	public IEnumerable<KeyValuePair<DateTime, TimingLiveEventsPitIn>>? GetTimingLiveEventsPitIn(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_timingLiveEventsPitInFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingLiveEventsPitIn>>? list))
		{
			_timingLiveEventsPitInFifo.Remove(participant);
		}

		return list;
	}

	public IEnumerable<KeyValuePair<DateTime, TimingLiveEventsPitOut>>? GetTimingLiveEventsPitOut(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_timingLiveEventsPitOutFifo!.TryGetValue(participant, out List<KeyValuePair<DateTime, TimingLiveEventsPitOut>>? list))
		{
			_timingLiveEventsPitOutFifo.Remove(participant);
		}

		return list;
	}

	/// <summary>
	/// Returns the GPS pairs, each keyed by the participant again, with no timestamps; insertion
	/// order is the only ordering.
	/// </summary>
	public IEnumerable<KeyValuePair<string, RGpsTemp>>? GetRGps(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_rGpsFifo!.TryGetValue(participant, out List<KeyValuePair<string, RGpsTemp>>? list))
		{
			_rGpsFifo.Remove(participant);
		}

		return list;
	}

	/// <summary>
	/// Returns the telemetry tuples in insertion order and removes them, so each event is delivered
	/// at most once.
	/// </summary>
	public IEnumerable<(DateTime Time, string Participant, TelemEvent Event)>? GetTelemEvent(string participant)
	{
		if (string.IsNullOrEmpty(participant) == true)
		{
			return null;
		}

		if (_telemEventFifo!.TryGetValue(participant, out List<(DateTime Time, string Participant, TelemEvent Event)>? list))
		{
			_telemEventFifo.Remove(participant);
		}

		return list;
	}

	#endregion

}
