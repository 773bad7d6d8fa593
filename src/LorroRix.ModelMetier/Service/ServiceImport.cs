/*
 * Copies one event, with the rows that hang off it, from a separate SQLite database file into the
 * database the application is using. LoadEventsFromDbFile opens the file only to list its events
 * so a caller can choose one. ImportEvent then reopens the file and re-inserts the chosen event
 * through the model's services. It walks the event's dependents in an order where each step can
 * translate source ids into the new ids recorded by earlier steps. Both methods open their own
 * DbManagerSqlite on the source file and close and dispose it in finally. If ImportEvent fails
 * after the event row was created, its finally block deletes the new event, relying on errorMsg
 * having been set before the early return.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.DatabaseSqlite;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.StaticData;
using System.IO;


namespace LorroRix.ModelMetier.Service
{
    /// <summary>
    /// Service for importing from another database file. Mdl, which is not declared in this class,
    /// gives access to the other services that perform the inserts; each insert call hands back the
    /// stored objects, and ImportEvent reads their new ids from them.
    /// </summary>
    public class ServiceImport : Service<LorroRixModel>, IServiceImport
    {
        /// <summary>
        /// Destination database. It is used for the same-file check and for the GPS and media file
        /// writes, which go straight to its repositories instead of through a service.
        /// </summary>
        private readonly IDbManager _db;

        /// <summary>
        /// The destination manager is injected; the source database is never held here and is
        /// opened per call instead.
        /// </summary>
        public ServiceImport(IDbManager db)
        {
            _db = db;
        }

        /// <summary>
        /// Every failure, including a thrown exception, comes back as a failed Result with a
        /// message, so callers never see an exception from this method.
        /// </summary>
        public Result<IEnumerable<Event>> LoadEventsFromDbFile(string dbFilePath)
        {
            // Declared outside the try so the finally block can close whatever connection was
            // opened, whichever path returns.
            DbManagerSqlite? dbImport = null;

            try
            {
                // Only null or empty is rejected here; a whitespace-only path passes and then
                // fails the File.Exists check below.
                if (string.IsNullOrEmpty(dbFilePath))
                {
                    return Result.Fail<IEnumerable<Event>>("The bd file path is empty.");
                }

                if(!File.Exists(dbFilePath))
                {
                    return Result.Fail<IEnumerable<Event>>($"Unable to find the database file at path {dbFilePath}.");
                }

                // This compares the path strings while ignoring case, so "C:\Data\a.db" matches
                // "c:\data\A.DB", while a relative spelling of the same file does not match.
                if (_db.DatabasePath.Equals(dbFilePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    return Result.Fail<IEnumerable<Event>>("You can't import event from the same database.");
                }

                dbImport = new DbManagerSqlite();

                // dbImport is already assigned at this point, so a failed connection is still
                // closed and disposed in finally.
                if(!dbImport.InitConnection(dbFilePath))
                {
                    return Result.Fail<IEnumerable<Event>>($"Unable to connect to the database file at path {dbFilePath}.");
                }

                // ToList reads every row now, before finally closes the connection, so the caller
                // never enumerates a closed source. A null from GetAllEvents passes through as a
                // null list inside an Ok result.
                IEnumerable<Event> events = dbImport.EventSessionRepo.GetAllEvents()?.ToList();

                return Result.Ok(events);

            }
            catch (Exception ex)
            {
                return Result.Fail<IEnumerable<Event>>($"Unable to read the events from a db file. {ex.Message}");
            }
            finally
            {
                // dbImport is still null only when one of the first three checks returned before
                // it was created.
                if (dbImport != null)
                {
                    dbImport.Close();
                    dbImport.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the newly stored event, or null with errorMsg describing the first failure. The
        /// steps run in dependency order: event, classes, track, cars, drivers, sessions with
        /// stream configs, custom fields, views, and then the per-session data.
        /// </summary>
        public Event? ImportEvent(string dbFilePath, long eventId, out string? errorMsg)
        {
            errorMsg = null;
            DbManagerSqlite? dbImport = null;
            // Sentinel meaning no event has been inserted yet; the finally block deletes only when
            // this is above 0, so failures before SetEvent leave the destination untouched.
            long newEventId = -1;

            try
            {
                // The event id must be positive; 0 and negative ids are rejected together with a
                // blank path.
                if (string.IsNullOrWhiteSpace(dbFilePath) || eventId <= 0)
                {
                    errorMsg = "The database file path or the event id is empty.";
                    return null;
                }

                if (!System.IO.File.Exists(dbFilePath))
                {
                    errorMsg = $"Unable to find the database file at path {dbFilePath}.";
                    return null;
                }

                dbImport = new DbManagerSqlite();

                if (!dbImport.InitConnection(dbFilePath))
                {
                    errorMsg = $"Unable to connect to the database file at path {dbFilePath}.";
                    return null;
                }

                // All source events are loaded and filtered in memory to find the requested id.
                Event? eventToImport = dbImport.EventSessionRepo.GetAllEvents()?.FirstOrDefault(x => x.Id == eventId);

                if (eventToImport == null)
                {
                    errorMsg = $"Unable to find the event with Id {eventId} int the database file at path {dbFilePath}.";
                    return null;
                }

                // Inster a new event
                Event eventToInsert = eventToImport.Clone() as Event;
                // The clone's Id is reset to 0 so the event is written as a new row; the object
                // returned by SetEvent carries the id assigned in this database.
                eventToInsert.Id = 0;
                Class defaultClass;
                IEnumerable<Session> sessEmpty;
                string? srvErrorMsg;

                // SetEvent also hands back the default class it created for the new event; its Id
                // is reused below when the source default class is copied.
                eventToInsert = Mdl.SrvEventSession.SetEvent(eventToInsert, false, out defaultClass, out sessEmpty, out srvErrorMsg);

                if (eventToInsert == null || !string.IsNullOrEmpty(srvErrorMsg))
                {
                    errorMsg = $"Error while inserting the event. {srvErrorMsg}";
                    return null;
                }

                // Recorded immediately after the insert so that any later failure, thrown or
                // returned, makes finally remove this partial event.
                newEventId = eventToInsert.Id;

                // Get All classes from the source event
                var classes = dbImport.ClassRepo.GetAllClassByEvent(eventToImport.Id);

                // If the source has several classes flagged as default, only the first is copied
                // onto the destination default class.
                Class defaultClassToImport = classes?.FirstOrDefault(x => x.IsDefaultClass == true);

                // Inster default class
                if (defaultClassToImport != null)
                {
                    // The copy takes its fields from the source default class but keeps the Id of
                    // the default class created with the new event. SetClass therefore receives
                    // that existing Id instead of 0.
                    Class newDefaultClass = defaultClassToImport.Clone() as Class;

                    newDefaultClass.Id = defaultClass.Id;   // Default class are inserted when event is insert (only name can be importer)
                    newDefaultClass.EventId = newEventId;

                    defaultClass = newDefaultClass;

                    // An empty or null result from SetClass, or any error text, counts as failure.
                    if (EnumerableTools.IsNullOrEmpty(Mdl.SrvClass.SetClass(new List<Class>() { defaultClass }, out srvErrorMsg))
                        || !string.IsNullOrEmpty(srvErrorMsg))
                    {
                        errorMsg = $"Error while inserting the default class. {srvErrorMsg}";
                        return null;
                    }
                }

                // Inster other class
                if (!EnumerableTools.IsNullOrEmpty(classes))
                {
                    // The remaining classes are inserted in one batch with Id 0 and the new event
                    // id. No old-to-new class map is kept, and nothing below rewrites a class id.
                    List < Class > newClasses = new List<Class>();

                    foreach (Class toCopyClass in classes)
                    {
                        if (toCopyClass.IsDefaultClass)
                            continue;

                        Class classToInsert = toCopyClass.Clone() as Class;
                        classToInsert.Id = 0;
                        classToInsert.EventId = newEventId;

                        newClasses.Add(classToInsert);
                    }

                    if (newClasses.Count > 0)
                    {
                        if (EnumerableTools.IsNullOrEmpty(Mdl.SrvClass.SetClass(newClasses, out srvErrorMsg))
                            || !string.IsNullOrEmpty(srvErrorMsg))
                        {
                            errorMsg = $"Error while inserting the classes. {srvErrorMsg}";
                            return null;
                        }
                    }
                }

                // At most one track is read per event. Its TrackId is reset and ParentId points to
                // the new event; failure is judged only by SetTracks returning no ids, since this
                // call gives no error text.
                var track = dbImport.TrackRepo.GetTrackEvent(eventToImport.Id);

                if (track != null)
                {
                    Track trackToInsert = track.Clone() as Track;
                    trackToInsert.TrackId = 0;
                    trackToInsert.ParentId = newEventId;
                    IEnumerable<long> trackIds;

                    if (EnumerableTools.IsNullOrEmpty(Mdl.SrvTrack.SetTracks(new List<Track>() { trackToInsert }, out trackIds)))
                    {
                        errorMsg = $"Error while inserting the track.";
                        return null;
                    }
                }

                // Inster cars and driver
                IEnumerable<Car> inserted;

                // Old-to-new id maps, filled as cars and drivers are inserted. Later rows from the
                // source file still hold source ids. For example, source car 12 stored as car 57
                // gives the entry 12 to 57, and every lap of car 12 is rewritten to car 57.
                Dictionary<long, long> oldAndNewCarIds = new Dictionary<long, long>();
                Dictionary<long, long> oldAndNewDriverIds = new Dictionary<long, long>();

                var cars = dbImport.CarDriverRepo.GetAllCarByEvent(eventToImport.Id);
                if (!EnumerableTools.IsNullOrEmpty(cars))
                {
                    // Cars are inserted one per call so that inserted.First() is certainly the
                    // copy of this source car; that pairing is what fills oldAndNewCarIds.
                    foreach (var car in cars)
                    {
                        List<Car> carToInsert = new();
                        Car newCar = car.Clone() as Car;

                        newCar.Id = 0;
                        newCar.EventId = newEventId;

                        carToInsert.Add(newCar);

                        inserted = Mdl.SrvCarDriver.SetCars(carToInsert, out srvErrorMsg);

                        if (EnumerableTools.IsNullOrEmpty(inserted)
                            || !string.IsNullOrEmpty(srvErrorMsg))
                        {
                            errorMsg = $"Error while inserting the cars. {srvErrorMsg}";
                            return null;
                        }

                        // Dictionary.Add throws if the same source car id appears twice; the outer
                        // catch turns that into an error and a rollback.
                        oldAndNewCarIds.Add(car.Id, inserted.First().Id);
                    }

                    // Insert drivers
                    var drivers = dbImport.CarDriverRepo.GetAllDriverByEvent(eventToImport.Id);

                    // Drivers are read only when the event has cars. A driver whose CarId is not
                    // among the imported cars aborts the whole import.
                    if (!EnumerableTools.IsNullOrEmpty(drivers))
                    {
                        foreach (var driver in drivers)
                        {
                            List<Driver> driversToInsert = new();

                            if (!oldAndNewCarIds.TryGetValue(driver.CarId, out long newCarId))
                            {
                                errorMsg = $"Error while importing the drivers. Unable to find the car in the new event.";
                                return null;
                            }

                            Driver newDriver = driver.Clone() as Driver;

                            newDriver.Id = 0;
                            newDriver.CarId = newCarId;

                            driversToInsert.Add(newDriver);

                            var driversInserted = Mdl.SrvCarDriver.SetDrivers(driversToInsert, out srvErrorMsg);

                            if(EnumerableTools.IsNullOrEmpty(driversInserted)
                            || !string.IsNullOrEmpty(srvErrorMsg))
                            {
                                errorMsg = $"Error while inserting the Drivers. {srvErrorMsg}";
                                return null;
                            }

                            // Drivers are also inserted one per call, for the same pairing reason
                            // as cars, so laps can later translate their DriverId.
                            oldAndNewDriverIds.Add(driver.Id, driversInserted.First().Id);
                        }
                    }
                }

                // Insert Sessions
                var sessions = dbImport.EventSessionRepo.GetAllSessionsByEvent(eventToImport.Id);
                // Source session id to new session id, used by the per-session pass further down.
                Dictionary<long, long> oldAndNewSessionIds = new Dictionary<long, long>();

                if (!EnumerableTools.IsNullOrEmpty(sessions))
                {
                    foreach (var session in sessions)
                    {
                        Session newSession = session.Clone() as Session;

                        newSession.Id = 0;
                        newSession.EventId = newEventId;

                        // SetSession returns a pair whose first item is the stored session; a null
                        // pair or error text aborts.
                        var output = Mdl.SrvEventSession.SetSession(newSession, out srvErrorMsg);

                        if (output == null
                            || !string.IsNullOrEmpty(srvErrorMsg))
                        {
                            errorMsg = $"Error while inserting a session. {srvErrorMsg}";
                            return null;
                        }

                        long newSessionId = output.Item1.Id;

                        oldAndNewSessionIds.Add(session.Id, newSessionId);

                        // At most one stream config is read per session. The session id lives both
                        // on the config row and inside its serialized Config payload, so both are
                        // rewritten.
                        var streamConfig = dbImport.DataStreamConfigRepo.GetDataStreamConfig(session.Id);

                        if (streamConfig != null)
                        {
                            DataStreamConfig newStreamConfig = streamConfig.Clone() as DataStreamConfig;

                            newStreamConfig.SessionId = newSessionId;

                            // The payload is deserialized according to the stream type stored on
                            // the row, so the matching config class can have its SessionId set.
                            IDataStreamConfig ? dstConfig = DataStreamConfigFactory.DeserializeConfig(newStreamConfig.Config, (EDataStream)newStreamConfig.EDataStreamType) as IDataStreamConfig;

                            if (dstConfig != null)
                            {
                                dstConfig.SessionId = newSessionId;
                            }

                            // The payload is serialized again so the stored text carries the new
                            // session id instead of the source one.
                            newStreamConfig.Config = DataStreamConfigFactory.SerializeConfig(dstConfig);

                            if (Mdl.SrvDataStream.SetDataStreamConfig(newStreamConfig, out srvErrorMsg) == null
                                || !string.IsNullOrEmpty(srvErrorMsg))
                            {
                                errorMsg = $"Error while inserting a session config. {srvErrorMsg}";
                                return null;
                            }
                        }
                    }
                }

                // Inster custom field
                Dictionary<long, long> oldAndNewCustomFieldIds = new Dictionary<long, long>();

                // Custom fields are inserted one per call so each source field id can be paired
                // with its new id; views and custom values depend on that map.
                var customFields = dbImport.CustomFieldValueRepo.GetAllCustomFields(eventToImport.Id);

                if( !EnumerableTools.IsNullOrEmpty(customFields) )
                {
                    foreach (var customField in customFields)
                    {
                        CustomField newCustomField = customField.Clone() as CustomField;

                        newCustomField.Id = 0;
                        newCustomField.EventId = newEventId;

                        IEnumerable<CustomField> ? insertedCfs = Mdl.SrvCustomFieldValue.SetCustomFields(new List<CustomField>() { newCustomField }, out srvErrorMsg);

                        if(EnumerableTools.IsNullOrEmpty(insertedCfs)
                            || !string.IsNullOrEmpty(srvErrorMsg))
                        {
                            errorMsg = $"Error while inserting a customField. {srvErrorMsg}";
                            return null;
                        }

                        oldAndNewCustomFieldIds.Add(customField.Id, insertedCfs.First().Id);
                    }
                }

                // Inster view and custom fields
                var customViews = dbImport.CustomViewRepo.GetViews(eventToImport.Id);

                // Views are copied after custom fields because their items refer to custom field
                // ids that must be translated first.
                if( !EnumerableTools.IsNullOrEmpty(customViews))
                {
                    List<CustomView> viewsToInsert = new();

                    foreach (var customView in customViews)
                    {
                        CustomView newCustomView = customView.Clone() as CustomView;

                        newCustomView.Id = 0;
                        newCustomView.EventId = newEventId;
                        // The view items are stored as JSON. They are loaded into Items here so
                        // that field references can be rewritten and then written back.
                        newCustomView.DeserializeItemsFromJSON();

                        List<DisplayItemInformation> ? newItems = new List<DisplayItemInformation>();

                        if (!EnumerableTools.IsNullOrEmpty(newCustomView.Items))
                        {
                            foreach (var item in newCustomView.Items)
                            {
                                // The item is added before its id is changed; the change still
                                // shows in newItems because fieldItem refers to that same item.
                                newItems.Add(item);

                                if (item is DisplayFieldInformation fieldItem)
                                {
                                    // A field item whose custom field was not imported aborts the
                                    // import instead of keeping a dangling source id.
                                    if (oldAndNewCustomFieldIds.TryGetValue(fieldItem.CustomFieldId, out long newCustomFieldId))
                                    {
                                        fieldItem.CustomFieldId = newCustomFieldId;
                                    }
                                    else
                                    {
                                        errorMsg = $"Error while importing custom view. Unable to find the custom field id in the new event.";
                                        return null;
                                    }
                                }   
                            }

                            // Only runs when the view had items; otherwise the cloned JSON is kept
                            // unchanged.
                            newCustomView.SerializeItemsToJSON(newItems);
                        }

                        viewsToInsert.Add(newCustomView);
                    }

                    // All views of the event are inserted in a single batch; their ids are not
                    // mapped since nothing below refers to them.
                    if (EnumerableTools.IsNullOrEmpty(Mdl.SrvCustomView.SetCustomViews(viewsToInsert, out srvErrorMsg))
                        || !string.IsNullOrEmpty(srvErrorMsg))
                    {
                        errorMsg = $"An error occured during the import of the view. {srvErrorMsg}";
                        return null;
                    }
                }

                // Inserst timing
                if (!EnumerableTools.IsNullOrEmpty(sessions))
                {
                    // Second pass over the same sessions. By now the car, driver, session and
                    // custom field maps are complete, so per-session rows can be translated.
                    foreach (var session in sessions)
                    {
                        // This fails only if a session from the first pass was never added to the
                        // map.
                        if (!oldAndNewSessionIds.TryGetValue(session.Id, out long newSessionId))
                        {
                            errorMsg = $"An error occured during the import of the Laptime. Unable to find the session Id in the new Event.";
                            return null;
                        }

                        // inster custom value
                        var customValues = dbImport.CustomFieldValueRepo.GetAllCustomValuesBySession(session.Id);

                        // Custom values get a new event id and a translated custom field id. CarId
                        // and SessionId are replaced only when above 0, so a 0 in either is copied
                        // as is.
                        if( !EnumerableTools.IsNullOrEmpty(customValues ))
                        {
                            List<CustomValue> valueToInsert = new List<CustomValue>();

                            foreach (var value in customValues)
                            {
                                CustomValue newValue = value.Clone() as CustomValue;

                                newValue.Id = 0;
                                newValue.EventId = newEventId;

                                if (oldAndNewCustomFieldIds.TryGetValue(value.CustomFieldId, out long newCustomFieldId))
                                {
                                    newValue.CustomFieldId = newCustomFieldId;
                                }
                                else
                                {
                                    errorMsg = $"Error while importing a custom value. Unable to find the custom field id in the new event.";
                                    return null;
                                }

                                // A non-zero car that was not imported aborts, unlike text
                                // messages below, which are skipped instead.
                                if (value.CarId > 0)
                                {
                                    if (oldAndNewCarIds.TryGetValue(value.CarId, out var newCarId))
                                    {
                                        newValue.CarId = newCarId;
                                    }
                                    else
                                    {
                                        errorMsg = $"Error while importing a custom value. Unable to find the associated car id.";
                                        return null;
                                    }

                                }

                                if (value.SessionId > 0)
                                {
                                    newValue.SessionId = newSessionId;
                                }

                                valueToInsert.Add(newValue);
                            }

                            if(valueToInsert.Count > 0)
                            {
                                if (EnumerableTools.IsNullOrEmpty(Mdl.SrvCustomFieldValue.SetCustomValues(valueToInsert, out srvErrorMsg))
                                    || !string.IsNullOrEmpty(srvErrorMsg))
                                {
                                    errorMsg = $"Error while inserting custom values. {srvErrorMsg}";
                                    return null;
                                }
                            }    
                        }

                        // Insert LAP
                        var laptimes = dbImport.TimeRepo.GetAllLapTimeBySession(session.Id);

                        // Laps of one session are inserted in a single batch, so the old-to-new
                        // lap pairing is rebuilt below from car and lap number rather than from
                        // call order.
                        if (!EnumerableTools.IsNullOrEmpty(laptimes))
                        {
                            List<LapTime> lapsToInsert = new List<LapTime>();

                            foreach (var lap in laptimes)
                            {
                                LapTime newLap = lap.Clone() as LapTime;

                                newLap.Id = 0;
                                newLap.SessionId = newSessionId;

                                // Every lap must belong to an imported car; otherwise the import
                                // aborts.
                                if (oldAndNewCarIds.TryGetValue(lap.CarId, out long newCarId))
                                {
                                    newLap.CarId = newCarId;
                                }
                                else
                                {
                                    errorMsg = $"An error occured during the import of the Laptime. Unable to find the car Id in the new Event.";
                                    return null;
                                }

                                // The driver is optional: a null DriverId, or one with no imported
                                // driver, becomes null instead of failing the import.
                                if (lap.DriverId.HasValue && oldAndNewDriverIds.TryGetValue(lap.DriverId.Value, out long newDriverId))
                                {
                                    newLap.DriverId = newDriverId;
                                }
                                else
                                {
                                    newLap.DriverId = null;
                                }

                                lapsToInsert.Add(newLap);
                            }

                            if (lapsToInsert.Count > 0)
                            {
                                var lapsInserted = Mdl.SrvTimes.SetLapTimes(lapsToInsert, out srvErrorMsg);

                                if (EnumerableTools.IsNullOrEmpty(lapsInserted)
                                    || !string.IsNullOrEmpty(srvErrorMsg))
                                {
                                    errorMsg = $"An error occured during the import of the Laptime.{srvErrorMsg}";
                                    return null;
                                }

                                if(!EnumerableTools.IsNullOrEmpty(lapsInserted))
                                {
                                    // GPS rows are read for all source laps of this session at
                                    // once, by their source lap ids.
                                    var gps = dbImport.GpsRepo.GetAllGpsInfos(laptimes.Select(x => x.Id).ToList());

                                    if (!EnumerableTools.IsNullOrEmpty(gps))
                                    {
                                        List<GpsInfo> gpsToImport = new List<GpsInfo>();

                                        foreach(var g in gps)
                                        {
                                            GpsInfo newgps = g.Clone() as GpsInfo;
                                            // Finds the source lap this GPS row belongs to, to
                                            // learn its car and lap number.
                                            var sourceLap = laptimes.FirstOrDefault(x => x.Id == g.LapId);

                                            if (sourceLap == null)
                                            {
                                                errorMsg = $"An error occured during the import of the gps infos. Unable to find the source lap.";
                                                return null;
                                            }

                                            // A GPS row whose source car has no mapping is skipped
                                            // rather than aborting.
                                            if( oldAndNewCarIds.TryGetValue(sourceLap.CarId, out long carId))
                                            {
                                                // Matches the inserted lap by new session, new car
                                                // and lap number. For example, GPS on source lap 300
                                                // (car 12, lap 4) is moved to the inserted lap of
                                                // car 57, lap 4 in this session.
                                                var newLaptime = lapsInserted.FirstOrDefault(x => x.SessionId == newSessionId && x.CarId == carId && x.LapNumber == sourceLap.LapNumber);

                                                if (newLaptime == null)
                                                {
                                                    errorMsg = $"An error occured during the import of the gps infos. Unable to find the associated new lap.";
                                                    return null;

                                                }

                                                newgps.LapId = newLaptime.Id;
                                                gpsToImport.Add(newgps);
                                            }
                                        }

                                        // GPS rows are written straight through the destination
                                        // repository. An empty result is treated as failure only
                                        // when there was something to write.
                                        if ( gpsToImport.Count > 0 && EnumerableTools.IsNullOrEmpty(_db.GpsRepo.SetGpsInfos(gpsToImport)) )
                                        {
                                            errorMsg = $"An error occured during the import of the gps infos.";
                                            return null;
                                        }
                                    }
                                }
                            }
                        }

                        // Inster InTime
                        var intertimes = dbImport.TimeRepo.GetAllInterBySession(session.Id);

                        if (!EnumerableTools.IsNullOrEmpty(intertimes))
                        {
                            List<InterTime> interToInsert = new List<InterTime>();

                            foreach (var inter in intertimes)
                            {
                                InterTime newInter = inter.Clone() as InterTime;

                                newInter.Id = 0;
                                newInter.SessionId = newSessionId;

                                if (oldAndNewCarIds.TryGetValue(inter.CarId, out long newCarId))
                                {
                                    newInter.CarId = newCarId;
                                }
                                else
                                {
                                    errorMsg = $"An error occured during the import of the inter time. Unable to find the car Id in the new Event.";
                                    return null;
                                }

                                interToInsert.Add(newInter);
                            }

                            if (interToInsert.Count > 0)
                            {
                                if(EnumerableTools.IsNullOrEmpty(Mdl.SrvTimes.SetInterTimes(interToInsert, out srvErrorMsg))
                                || !string.IsNullOrEmpty(srvErrorMsg))
                                {
                                    errorMsg = $"An error occured during the import of the inter time. {srvErrorMsg}";
                                    return null;
                                }
                            }
                        }

                        // Inster InOut
                        var inouts = dbImport.TimeRepo.GetAllInoutBySession(session.Id);

                        if (!EnumerableTools.IsNullOrEmpty(inouts))
                        {
                            List<InOutTime> toInsert = new List<InOutTime>();

                            foreach (var inout in inouts)
                            {
                                InOutTime newInter = inout.Clone() as InOutTime;

                                newInter.Id = 0;
                                newInter.SessionId = newSessionId;

                                if (oldAndNewCarIds.TryGetValue(inout.CarId, out long newCarId))
                                {
                                    newInter.CarId = newCarId;
                                }
                                else
                                {
                                    errorMsg = $"An error occured during the import of the inout time. Unable to find the car Id in the new Event.";
                                    return null;
                                }

                                toInsert.Add(newInter);
                            }

                            if (toInsert.Count > 0)
                            {
                                if (EnumerableTools.IsNullOrEmpty(Mdl.SrvTimes.SetInOutTimes(toInsert, out srvErrorMsg))
                                || !string.IsNullOrEmpty(srvErrorMsg))
                                {
                                    errorMsg = $"An error occured during the import of the inout time. {srvErrorMsg}";
                                    return null;
                                }
                            }
                        }

                        // Inster speedAc
                        var speedAcs = dbImport.SpeedAcRepo.GetAllSpeedAcSession(session.Id);

                        if (!EnumerableTools.IsNullOrEmpty(speedAcs))
                        {
                            List<SpeedAc> toInsert = new List<SpeedAc>();

                            foreach (var spdac in speedAcs)
                            {
                                SpeedAc newInter = spdac.Clone() as SpeedAc;

                                newInter.Id = 0;
                                newInter.SessionId = newSessionId;

                                if (oldAndNewCarIds.TryGetValue(spdac.CarId, out long newCarId))
                                {
                                    newInter.CarId = newCarId;
                                }
                                else
                                {
                                    errorMsg = $"An error occured during the import of the speeds. Unable to find the car Id in the new Event.";
                                    return null;
                                }

                                toInsert.Add(newInter);
                            }

                            if (toInsert.Count > 0)
                            {
                                if (EnumerableTools.IsNullOrEmpty(Mdl.SrvTimes.SetSpeedAcs(toInsert, out srvErrorMsg))
                                || !string.IsNullOrEmpty(srvErrorMsg))
                                {
                                    errorMsg = $"An error occured during the import of the speeds. {srvErrorMsg}";
                                    return null;
                                }
                            }
                        }

                        // Source media record id to new id, rebuilt for each session and used by
                        // the text messages of the same session.
                        Dictionary<long, long> oldAndNewMediaRecordInfosId = new Dictionary<long, long>();

                        // Inster media rec infos
                        var mediaRecInfos = dbImport.MediaRepo.GetAllMediaRecordInfosBySession(session.Id);

                        if (!EnumerableTools.IsNullOrEmpty(mediaRecInfos))
                        {
                            List<MediaRecordInfo> recsToInsert = new List<MediaRecordInfo>();
                            List<MediaRecordFile> recsFileToInsert = new List<MediaRecordFile>();

                            foreach (var rec in mediaRecInfos)
                            {
                                MediaRecordInfo newRec = rec.Clone() as MediaRecordInfo;

                                newRec.Id = 0;
                                newRec.SessionId = newSessionId;

                                // As with custom values, CarId is translated only when above 0; an
                                // unmapped non-zero car aborts.
                                if (rec.CarId > 0)
                                {
                                    if (oldAndNewCarIds.TryGetValue(rec.CarId, out long newCarId))
                                    {
                                        newRec.CarId = newCarId;
                                    }
                                    else
                                    {
                                        errorMsg = $"An error occured during the import of the media record infos. Unable to find the car Id in the new Event.";
                                        return null;
                                    }
                                }

                                recsToInsert.Add(newRec);

                                // The record's files are collected with their RecordId still
                                // pointing at the source record; they are relinked once the
                                // records have new ids.
                                var files = dbImport.MediaRepo.GetAllMediaRecordFiles(rec.Id);

                                if (!EnumerableTools.IsNullOrEmpty(files))
                                {
                                    foreach(var file in files)
                                    {
                                        MediaRecordFile newFile = file.Clone() as MediaRecordFile;

                                        // Only the Id is reset here; RecordId is corrected after
                                        // the records are inserted.
                                        newFile.Id = 0;

                                        recsFileToInsert.Add(newFile);
                                    }
                                }
                            }

                            if (recsToInsert.Count > 0)
                            {
                                // All media records of the session go in one batch, so the pairing
                                // with source records is recovered below by content.
                                var recsInserted = Mdl.SrvMediaRecord.SetMediaRecordInfos(recsToInsert, out srvErrorMsg);

                                if (EnumerableTools.IsNullOrEmpty(recsInserted)
                                || !string.IsNullOrEmpty(srvErrorMsg))
                                {
                                    errorMsg = $"An error occured during the import of the media record infos. {srvErrorMsg}";
                                    return null;
                                }

                                List<MediaRecordFile> correctedFiles = new List<MediaRecordFile>();

                                foreach(var r in recsInserted)
                                {
                                    // A stored record is paired with the source record that has
                                    // the same SequenceId and StreamId. An inserted record with no
                                    // such match gets no map entry, and files of unmatched source
                                    // records are not inserted.
                                    var sourceMedia = mediaRecInfos.FirstOrDefault(x => x.SequenceId == r.SequenceId
                                                                                && x.StreamId == r.StreamId);

                                    if (sourceMedia != null)
                                    {
                                        // Add throws if two inserted records match the same source
                                        // record; the outer catch then rolls back.
                                        oldAndNewMediaRecordInfosId.Add(sourceMedia.Id, r.Id);
                                        // Link media rec file to the new one
                                        foreach (var file in recsFileToInsert.Where(x => x.RecordId == sourceMedia.Id))
                                        {
                                            file.RecordId = r.Id;
                                            correctedFiles.Add(file);
                                        }
                                    }
                                }

                                if( correctedFiles.Count > 0 )
                                {
                                    foreach( var file in correctedFiles)
                                    {
                                        // Files are written one at a time straight through the
                                        // destination repository; a null result aborts the import.
                                        if (_db.MediaRepo.SetMediaRecordFile(file) == null)
                                        {
                                            errorMsg = $"An error occured during the import of the media record files. {srvErrorMsg}";
                                            return null;
                                        }
                                    }
                                }
                            }
                        }

                        // Inster text messages
                        var txtMessages = dbImport.TextMessageRepo.GetAllTextMessageBySession(session.Id);

                        // Text messages come after media records because they may refer to a
                        // record through RecordId.
                        if (!EnumerableTools.IsNullOrEmpty(txtMessages))
                        {
                            List<TextMessage> txtToInsert = new List<TextMessage>();

                            foreach (var txt in txtMessages)
                            {
                                TextMessage newTxt = txt.Clone() as TextMessage;

                                newTxt.Id = 0;
                                newTxt.SessionId = newSessionId;

                                // A message whose non-zero car or record has no new id is skipped
                                // with continue, so the rest of the session still imports.
                                if (txt.CarId > 0)
                                {
                                    if (oldAndNewCarIds.TryGetValue(txt.CarId, out long newCarId))
                                    {
                                        newTxt.CarId = newCarId;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                if (txt.RecordId > 0)
                                {
                                    if (oldAndNewMediaRecordInfosId.TryGetValue(txt.RecordId, out long newRecordId))
                                    {
                                        newTxt.RecordId = newRecordId;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                txtToInsert.Add(newTxt);
                            }

                            if (txtToInsert.Count > 0)
                            {
                                if(EnumerableTools.IsNullOrEmpty(Mdl.SrvTextMessage.SetTextMessages(txtToInsert, out srvErrorMsg))
                                || !string.IsNullOrEmpty(srvErrorMsg))
                                {
                                    errorMsg = $"An error occured during the import of the text messages. {srvErrorMsg}";
                                    return null;
                                }
                            }
                        }

                        // Inster race items
                        var raceItem = dbImport.RaceItemRepo.GetAllRaceItemBySession(session.Id);

                        // Race items only need their session id rewritten; their other fields are
                        // copied unchanged from the clone.
                        if (!EnumerableTools.IsNullOrEmpty(raceItem))
                        {
                            List<RaceItem> toInsert = new List<RaceItem>();

                            foreach (var race in raceItem)
                            {
                                RaceItem newRace = race.Clone() as RaceItem;

                                newRace.Id = 0;
                                newRace.SessionId = newSessionId;

                                toInsert.Add(newRace);
                            }

                            if (toInsert.Count > 0)
                            {
                                if(EnumerableTools.IsNullOrEmpty(Mdl.SrvRaceItem.SetRaceItems(toInsert, out srvErrorMsg))
                                || !string.IsNullOrEmpty(srvErrorMsg))
                                {
                                    errorMsg = $"An error occured during the import of the race items. {srvErrorMsg}";
                                    return null;
                                }
                            }
                        }

                        // Inster racemessages
                        var raceMessages = dbImport.RaceMsgRepo.GetAllRaceMessageBySession(session.Id);

                        // Race messages are handled like race items: new Id, new session id, one
                        // batch per session.
                        if (!EnumerableTools.IsNullOrEmpty(raceMessages))
                        {
                            List<RaceMessage> toInsert = new List<RaceMessage>();

                            foreach (var race in raceMessages)
                            {
                                RaceMessage newRace = race.Clone() as RaceMessage;

                                newRace.Id = 0;
                                newRace.SessionId = newSessionId;

                                toInsert.Add(newRace);
                            }

                            if (toInsert.Count > 0)
                            {
                                if(EnumerableTools.IsNullOrEmpty(Mdl.SrvRaceMsg.SetRaceMessages(toInsert, out srvErrorMsg))
                                || !string.IsNullOrEmpty(srvErrorMsg))
                                {
                                    errorMsg = $"An error occured during the import of the race messages. {srvErrorMsg}";
                                    return null;
                                }
                            }
                        }
                    }
                }

                // Returns the object stored by SetEvent, so its Id is the new event id and not the
                // source one.
                return eventToInsert;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported through errorMsg, which also triggers the
                // rollback in finally.
                Logger.Error($"ImportEvent err : {ex.Message}");
                errorMsg = $"An error occured during the import. {ex.Message}";

                return null;
            }
            finally
            {
                // On success errorMsg is still null, so nothing is deleted. On any failure after
                // the event was stored, the new event is removed so a partial import is not left
                // behind.
                if (!string.IsNullOrWhiteSpace(errorMsg) && newEventId > 0)
                {
                    Mdl.SrvEventSession.DeleteEvent(newEventId);
                }

                // The source connection is closed last, whichever path returned.
                if (dbImport != null)
                {
                    dbImport.Close();
                    dbImport.Dispose();
                }
            }
        }
    }
}
