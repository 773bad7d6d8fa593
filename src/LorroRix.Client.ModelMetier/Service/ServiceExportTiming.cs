/*
 * Exports each configured car's lap timings for the current session to a report file whenever lap
 * times arrive. OnMvpMsgreceived filters a lap-times message and hands it to a thread-pool task.
 * ExportTimings then checks the export configuration and calls ExportCarTimings for each enabled
 * entry whose car appears in the message. ExportCarTimings rebuilds that car's whole session
 * table, with one row per lap and one extra column per custom field. It writes the table under
 * three header rows, holding a lock shared by the instance.
 */
namespace LorroRix.Client.ModelMetier.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Atom.Core;
    using Atom.IO.LapReportFiles;
    using LorroRix.Client.IService.Service;
    using LorroRix.Client.ObjectData.PersistenceData;
    using LorroRix.Client.ObjectData.ViewModel;
    using LorroRix.ObjectData;
    using LorroRix.ObjectData.WcfMessages;
 
    public class ServiceExportTiming : Atom.Mvp.Service<LorroRixClientModel>, IServiceExportTiming
    {
        /// <summary>
        /// Serializes the file writes of the export tasks started per message. There is one lock
        /// per service instance, so every export through this instance waits for the others
        /// whatever its path.
        /// </summary>
        private Object syncRoot = new Object();
 
        public ServiceExportTiming()
        {
            // Registers for lap-time messages; without this subscription the export never runs.
            this.SubscribeMvpMsg(MsgId.MsgSetLapTimes, Atom.Mvp.MsgPriority.Normal);
        }
 
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                if (message == MsgId.MsgSetLapTimes)
                {
                    WcfMsgSetLapTimes.Results e = args as WcfMsgSetLapTimes.Results;
                    // Messages with no lap times, and retired-car updates, trigger no export.
                    if (e == null || e.LapTimes.IsNullOrEmpty() || e.IsRetiredUpdate)
                    {
                        return;
                    }
                    // The export runs off the message thread, so several exports can be in flight
                    // at once; the lock in ExportCarTimings orders their writes.
                    Task.Run(() => ExportTimings(e));
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged, so a bad message does not stop later messages from
                // being handled.
                Mdl.Logger.Warn(ex);
            }
        }
 
        private void ExportTimings(WcfMsgSetLapTimes.Results results)
        {
            // Configuration is read on every message, so enabling or changing an export entry
            // takes effect with the next batch of lap times.
            LorroRixClientConfig config = Mdl.SrvClientConfig.ConfigMng.GetValue();
            if (config.ExportTiming.Any(c => c.Enabled))
            {
                // Event and session come from the current context selection, not from the message,
                // so the export always covers the selected session.
                long eventId = Mdl.SrvContextSelector.CurrentEventId;
                long sessionId = Mdl.SrvContextSelector.CurrentSessionId;
                IList<Car> cars = Mdl.SrvCarDriver.GetAllCars(eventId, false);
                foreach (ExportTimingConfig exportConfig in config.ExportTiming)
                {
                    if (exportConfig.Enabled)
                    {
                        // Cars are matched on CarNumber and the first match wins; an entry whose
                        // number fits no car of the event is skipped.
                        Car car = cars.FirstOrDefault(c => c.CarNumber == exportConfig.CarNumber);
                        // Only cars with a lap in this message are exported again, but each export
                        // rewrites that car's full session, not just the new laps.
                        if (car != null && results.LapTimes.Any(l => l.CarId == car.Id))
                        {
                            ExportCarTimings(eventId, sessionId, car, exportConfig.ExportPath);
                        }
                    }
                }
            }
        }
 
        private void ExportCarTimings(long eventId, long sessionId, Car car, String exportPath)
        {
            // rows[0] is the column header; each later entry is one lap, in the order the laps are
            // returned.
            List<object[]> rows = new List<object[]>();
            long carId = car.Id;
            // Null results become empty lists, so the lap loop and the lookups below need no null
            // checks.
            List<Driver> drivers = Mdl.SrvCarDriver.GetAllDrivers(carId)?.ToList() ?? new List<Driver>();
            List<LapTime> laps = Mdl.SrvTimes.GetAllLapTimesByCarAndSession(carId, sessionId, true)?.ToList() ?? new List<LapTime>();
            List<InterTime> interTimes = Mdl.SrvTimes.GetAllInterTimesByCarAndSession(carId, sessionId, true)?.ToList() ?? new List<InterTime>();
            List<SpeedAc> speedAcs = Mdl.SrvTimes.GetAllSpeedAcsByCarAndSession(carId, sessionId, true)?.ToList() ?? new List<SpeedAc>();
            Dictionary<int, LorroRix.Client.ObjectData.Entities.InOutInfo> inOutInfos = Mdl.SrvTimes.GetInOutInfosLapByLap(carId, sessionId, -1, true, false, false) ?? new Dictionary<int, LorroRix.Client.ObjectData.Entities.InOutInfo>();
            IList<CustomValue> eventValues = null;
            IList<CustomValue> sessionValues = null;
            IList<CustomValue> carValues = null;
            IList<CustomValue> carSessionValues = null;
            Dictionary<int, List<CustomValue>> lapValues = null;
            // Custom values are loaded once per export, grouped by the level they belong to, and
            // then looked up per lap inside the loop.
            IList<CustomField> customFields = Mdl.SrvCustomFieldValue.GetAllCustomFields(eventId);
            if (customFields != null)
            {
                eventValues = Mdl.SrvCustomFieldValue.GetCustomValuesByEvent(eventId, customFields.Where(f => f.ParentType == LorroRix.StaticData.CustomFieldParentType.Event).ToList());
                sessionValues = Mdl.SrvCustomFieldValue.GetCustomValuesBySession(sessionId, customFields.Where(f => f.ParentType == LorroRix.StaticData.CustomFieldParentType.Session).ToList());
                carValues = Mdl.SrvCustomFieldValue.GetCustomValuesByCar(carId, customFields.Where(f => f.ParentType == LorroRix.StaticData.CustomFieldParentType.Car).ToList());
                carSessionValues = Mdl.SrvCustomFieldValue.GetCustomValuesByCarSession(sessionId, carId, customFields.Where(f => f.ParentType == LorroRix.StaticData.CustomFieldParentType.CarSession).ToList());
                // Lap-level values for every lap number of the session are fetched in one call and
                // keyed by lap number.
                lapValues = Mdl.SrvCustomFieldValue.GetCustomValuesByLap(sessionId, carId, laps.Select(l => l.LapNumber).ToList(), customFields.Where(f => f.ParentType == LorroRix.StaticData.CustomFieldParentType.Lap).ToList());
            }
            rows.Add(new object[] { "Vehicle nbr", "Car name", "Category", "Lap nbr", "Driver", "LapTime", "BestLap", "S 01", "S 02", "S 03", "S 04", "S 05", "S 06", "S 07", "S 08", "S 09",
                "S 10", "Speed AC 01", "Speed AC 02", "Speed AC 03", "Speed AC 04", "Speed AC 05", "Speed AC 06", "Speed AC 07", "Speed AC 08", "Speed AC 09", "Speed AC 10",
                "Fuel1", "Fuel2", "Track nbr", "Pit" });
            // Adds one header column per custom field, in the order GetAllCustomFields returned
            // them. The per-lap loop appends values in the same order, so headers and values line
            // up.
            if (customFields != null)
            {
                List<object> fieldHeaders = new List<object>();
                foreach (CustomField field in customFields)
                {
                    fieldHeaders.Add($"{field.Name}");
                }
                rows[0] = rows[0].Concat(fieldHeaders).ToArray();
            }
            // pitStops carries the last known pit count forward to laps without in/out info.
            // stintNumber and stintLap number the laps within each stint.
            int pitStops = 0;
            int stintNumber = 1;
            int stintLap = 0;
            foreach (LapTime lap in laps)
            {
                string lapKind = string.Empty;
                // FirstOut and Out map to "I", Normal and Last map to "P"; any other lap type
                // leaves the cell empty.
                switch (lap.LapType)
                {
                    case LorroRix.StaticData.LapType.FirstOut:
                    case LorroRix.StaticData.LapType.Out:
                        lapKind = "I";
                        break;
                    case LorroRix.StaticData.LapType.Normal:
                    case LorroRix.StaticData.LapType.Last:
                        lapKind = "P";
                        break;
                }
 
                if (!inOutInfos.IsNullOrEmpty() && inOutInfos.TryGetValue(lap.LapNumber, out LorroRix.Client.ObjectData.Entities.InOutInfo inOutInfo))
                {
                    pitStops = inOutInfo.NbPitStop;
                    // A recorded pit-out after lap 1 starts a new stint. Example: with laps 1–5
                    // and a pit-out on lap 4, laps 1–3 are stint 1 laps 1–3, and laps 4 and 5 are
                    // stint 2 laps 1 and 2. Lap 1 never opens a stint, so a start from the pits
                    // stays stint 1.
                    if (inOutInfo.PitOutRacetime != null && inOutInfo.PitOutRacetime.Value > 0 && lap.LapNumber > 1)
                    {
                        stintNumber++;
                        stintLap = 0;
                    }
                }
                // The counter is incremented after any reset, so the first lap of a stint is
                // numbered 1, never 0.
                stintLap++;
                // The lap time is printed as hours:minutes:seconds.milliseconds, so 1 min 23.456 s
                // becomes 00:01:23.456. PassingTime is divided by 1000 before being read as a Unix
                // timestamp, and only its time of day is kept. Each sector or speed cell takes the
                // first entry of type I1–I10 or V1–V10 for this lap, or null when there is none.
                object[] row = new object[] { stintNumber, lap.LapNumber, stintLap, lap.Laptime.DoubleMsToTimeSpan().ToString("hh\\:mm\\:ss\\.fff"), lapKind,
                    (Atom.Core.AtomConverter.UnixTimeStampToDateTime(lap.PassingTime / 1000)).TimeOfDay, drivers.FirstOrDefault(d => (d.Id == lap.DriverId))?.Name, car.TeamName,
                    car.Category, pitStops, lap.Laptime.DoubleMsToTimeSpan().ToString("hh\\:mm\\:ss\\.fff"), interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I1 && t.LapNumber == lap.LapNumber))?.IntermediaryTime,
                    interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I2 && t.LapNumber == lap.LapNumber))?.IntermediaryTime, interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I3 && t.LapNumber == lap.LapNumber))?.IntermediaryTime, interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I4 && t.LapNumber == lap.LapNumber))?.IntermediaryTime, interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I5 && t.LapNumber == lap.LapNumber))?.IntermediaryTime,
                    interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I6 && t.LapNumber == lap.LapNumber))?.IntermediaryTime, interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I7 && t.LapNumber == lap.LapNumber))?.IntermediaryTime, interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I8 && t.LapNumber == lap.LapNumber))?.IntermediaryTime, interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I9 && t.LapNumber == lap.LapNumber))?.IntermediaryTime, interTimes.FirstOrDefault(t => (t.TimeType == LorroRix.StaticData.TimeType.I10 && t.LapNumber == lap.LapNumber))?.IntermediaryTime,
                    speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V1 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo, speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V2 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo, speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V3 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo, speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V4 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo, speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V5 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo,
                    speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V6 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo, speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V7 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo, speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V8 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo, speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V9 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo, speedAcs.FirstOrDefault(s => (s.SpeedAcType == LorroRix.StaticData.SpeedType.V10 && s.LapNumber == lap.LapNumber))?.SpeedAcInfo,
                };
                if (customFields != null)
                {
                    List<object> fieldValues = new List<object>();
                    // Picks this lap's values out of the session-wide lap dictionary.
                    List<CustomValue> currentLapValues = lapValues.Where(kv => kv.Key == lap.LapNumber).SelectMany(kv => kv.Value).ToList();
                    foreach (CustomField field in customFields)
                    {
                        CustomValue customValue = null;
                        // The field's parent type decides which value set is searched; a type not
                        // listed here leaves the value null.
                        switch (field.ParentType)
                        {
                            case LorroRix.StaticData.CustomFieldParentType.Event:
                                customValue = eventValues.FirstOrDefault(v => v.CustomFieldId == field.Id);
                                break;
                            case LorroRix.StaticData.CustomFieldParentType.Session:
                                customValue = sessionValues.FirstOrDefault(v => v.CustomFieldId == field.Id);
                                break;
                            case LorroRix.StaticData.CustomFieldParentType.Car:
                                customValue = carValues.FirstOrDefault(v => v.CustomFieldId == field.Id);
                                break;
                            case LorroRix.StaticData.CustomFieldParentType.CarSession:
                                customValue = carSessionValues.FirstOrDefault(v => v.CustomFieldId == field.Id);
                                break;
                            case LorroRix.StaticData.CustomFieldParentType.Lap:
                                customValue = currentLapValues.FirstOrDefault(v => v.CustomFieldId == field.Id);
                                break;
                        }
                        object value = new CustomValueViewModel(customValue).Value;
                        // Semicolons and line breaks in text values become spaces, so a value
                        // cannot add separators or new lines inside its cell.
                        if (field.ValueType == LorroRix.StaticData.CustomFieldValueType.String || field.ValueType == LorroRix.StaticData.CustomFieldValueType.String)
                        {
                            String text = value?.ToString();
                            if (!String.IsNullOrEmpty(text))
                            {
                                text = text.Replace(';', ' ').Replace(Environment.NewLine, " ");
                            }
                            value = text;
                        }
                        // A field with no stored value yields a null cell rather than whatever the
                        // view model reports for a missing value.
                        fieldValues.Add((customValue != null) ? value : null);
                    }
                    row = row.Concat(fieldValues).ToArray();
                }
                rows.Add(row);
            }
            // The file path comes straight from the export entry, so each entry writes its own
            // file.
            FileLapReportWtx reportFile = new FileLapReportWtx();
            reportFile.FilePath = exportPath;
            Track track = Mdl.SrvTrack.GetEventTrack(eventId);
            // The session is looked up among the event's sessions; if it is not found, its name
            // and date cells are null.
            Session session = Mdl.SrvEventSession.GetAllSessionsByEvent(eventId)?.FirstOrDefault(s => s.Id == sessionId);
            List<object[]> headerRows = new List<object[]>();
            // Three header rows come before the table: labels, their values, then an empty
            // separator row. Pilot is the first driver returned for the car, and the date is
            // written as dd/MM/yyyy.
            headerRows.Add(new object[] { "Circuit", "Session", "Pilot", "Car number", "Date" });
            headerRows.Add(new object[] { track?.TrackName, session?.Name, drivers.FirstOrDefault()?.Name, car.CarNumber, session?.DateSession.Date.ToString("dd/MM/yyyy") });
            headerRows.Add(new object[] { });
            // Only the write is locked; the data gathering above runs concurrently across tasks.
            lock (syncRoot)
            {
                reportFile.Write(headerRows, rows);
            }
        }
    }
}
