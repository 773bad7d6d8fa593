/*
 * Wraps event and session repository calls from the database manager, logging any exception
 * through Mdl.Logger and turning it into a null, false or all-null result, with error text handed
 * back through the out parameters where a method has one. SetEvent saves an event, adds a default
 * class when the event has none, and can shift the dates of its stored sessions by the change in
 * the event's calendar date. CopyEvent clones an event with its track, cars and drivers, classes
 * and, on request, sessions and their data stream configs. It gives each cloned row id 0 and
 * points it at the new event before saving. CopySession does the same for a single session and its
 * config. DeleteEvent and a successful CopyEvent finish by calling ReduceSize on the database
 * manager.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.ModelMetier.Service
{
    /// <summary>
    /// Classe permettant de gérer les sessions dans la base de données.
    /// </summary>
    public class ServiceEventSession : Service<LorroRixModel>, IServiceEventSession
    {
        /// <summary>
        /// Set once by the constructor; every repository and ReduceSize call in this class goes
        /// through it.
        /// </summary>
        private readonly IDbManager _db;
        public ServiceEventSession(IDbManager db)
        {
            _db = db;
        }

        /// <summary>
        /// An exception is logged and gives null, the same result as an id the repository does not
        /// find, so callers cannot tell the two apart.
        /// </summary>
        public Event GetEvent(long eventId)
        {
            try
            {
                return _db.EventSessionRepo.GetEvent(eventId);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("GetEvent error " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A failure gives null, not an empty sequence, so callers must check for null before
        /// enumerating.
        /// </summary>
        public IEnumerable<Event> GetAllEvents()
        {
            try
            {
                return _db.EventSessionRepo.GetAllEvents();
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("GetAllEvents error " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the event as saved by the repository. newClass is set only when a default class
        /// was created, and sessionsUpdated only when shifted sessions were saved. err is set when
        /// that session save fails or an exception is caught.
        /// </summary>
        public Event SetEvent(Event ev, bool adjustSessionsDates, out Class newClass, out IEnumerable<Session> sessionsUpdated, out string err)
        {
            newClass = null;
            sessionsUpdated = null;
            err = null;
            try
            {
                // A null event returns null and leaves err null, so it cannot be told apart from a
                // failed save by err alone.
                if (ev == null) return null;

                // Only the date parts are compared: moving the event three days later gives a
                // delta of +3 days, while a change to its time of day alone gives zero and no
                // session is shifted.
                TimeSpan dateDelta = TimeSpan.Zero;
                if (adjustSessionsDates)
                {
                    // récup dates de l'évènement, pour calcul delta entre date de l'évènement existant et la nouvelle
                    var oldEvent = _db.EventSessionRepo.GetEvent(ev.Id);
                    // The stored event must be read before the save below overwrites it. When none
                    // is stored, no shift is done.
                    if (oldEvent != null)
                        dateDelta = ev.DateEvent.Date - oldEvent.DateEvent.Date;
                    else
                        adjustSessionsDates = false;
                }

                // enregistrement
                var evUpdated = _db.EventSessionRepo.SetEvent(ev);
                // A null result from the repository skips class creation and the session shift,
                // and null is returned with err still null.
                if (evUpdated != null)
                {
                    // ajout classe "non définie" si besoin
                    if (_db.ClassRepo.GetAllClassByEvent(evUpdated.Id).IsNullOrEmpty())
                    {
                        // Gives a saved event that has no class at all exactly one default class,
                        // which is reported through newClass.
                        Class newCl = Class.CreateNewClass(evUpdated.Id, isDefault: true);
                        newClass = _db.ClassRepo.SetClass(newCl);
                    }

                    // adjust sessions date ?
                    if (adjustSessionsDates && dateDelta != TimeSpan.Zero)
                    {
                        // The whole delta is added to each session's DateSession, so its time of
                        // day is kept: a session at 14:00 moves to 14:00 two days later for a
                        // delta of +2 days.
                        var sessions = _db.EventSessionRepo.GetAllSessionsByEvent(ev.Id);
                        if (!sessions.IsNullOrEmpty())
                        {
                            // update dates
                            foreach (Session ss in sessions)
                            {
                                ss.BeginUpdate();
                                ss.DateSession = ss.DateSession.AddTicks(dateDelta.Ticks);
                                ss.EndUpdate();
                            }
                            // save
                            if (!_db.EventSessionRepo.SetSessions(sessions).IsNullOrEmpty())
                                sessionsUpdated = sessions;
                            else
                                err = "Error when updating sessions date in database for event " + ev.Name;
                        }
                    }
                }
                // The saved event is returned even when err reports a failed session update, so
                // callers should check err as well as the result.
                return evUpdated;
            }
            catch (Exception ex)
            {
                // All out values are reset here, even if the default class or the event was
                // already written before the exception.
                Mdl.Logger.Error("SetEvent error " + ex.Message);
                err = ex.Message;
                newClass = null;
                sessionsUpdated = null;
                return null;
            }
        }

        /// <summary>
        /// Ids of zero or below are rejected without touching the database.
        /// </summary>
        public bool DeleteEvent(long eventId)
        {
            try
            {
                if (eventId <= 0)
                    return false;

                var deleted = _db.EventSessionRepo.DeleteEvent(eventId);

                // ReduceSize runs only after the repository reports a successful delete.
                if (deleted)
                    _db.ReduceSize();

                return deleted;
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("DeleteEvent error " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the new event and its duplicated track. Any failure returns a pair of nulls, and
        /// err explains why when a step reports it.
        /// </summary>
        public (Event, Track) CopyEvent(long eventId, bool withSessions, out string err)
        {
            err = null;
            try
            {
                if (eventId <= 0)
                    return (null, null);

                // récupération event source + circuit
                var sourceEvent = _db.EventSessionRepo.GetEvent(eventId);
                if (sourceEvent == null)
                {
                    err = $"Unable to find the event {eventId} to copy in database.";
                    return (null, null);
                }

                // clonage + ajout suffixe "_Copy"
                var newEvent = sourceEvent.Clone() as Event;
                // Id 0 makes the repository store the clone as a new event. It is dated today, so
                // a source dated 30 days ago gives a delta of +30 days for the copied sessions.
                newEvent.Id = 0;
                newEvent.Name += "_Copy";
                newEvent.DateEvent = DateTime.Now.Date;
                TimeSpan dateDelta = newEvent.DateEvent.Date - sourceEvent.DateEvent.Date;
                // regénère un id unique pour les video stream
                foreach (var vs in newEvent.VideoStreams)
                    vs.VideoStreamId = Guid.NewGuid();
                // save
                newEvent = _db.EventSessionRepo.SetEvent(newEvent);

                if (newEvent != null)
                {
                    // duplique circuit
                    var track = Mdl.SrvTrack.GetEventTrack(eventId);
                    // If the source track is missing or cannot be duplicated, the new event is
                    // deleted again before returning.
                    if (track == null)
                    {
                        _db.EventSessionRepo.DeleteEvent(newEvent.Id);
                        err = $"Unable to find the track associated to the event {eventId}";
                        return (null, null);
                    }
                    var newTrack = Mdl.SrvTrack.DuplicateTrack(track.TrackId, newEvent.Id);
                    if (newTrack == null)
                    {
                        _db.EventSessionRepo.DeleteEvent(newEvent.Id);
                        err = $"Unable to copy the track associated to the event {eventId}";
                        return (null, null);
                    }

                    // duplique voitures/pilotes
                    var cars = Mdl.SrvCarDriver.GetAllCars(eventId)?.ToArray();
                    var drivers = Mdl.SrvCarDriver.GetAllDrivers(eventId)?.ToArray();
                    if (cars != null)
                    {
                        // rattache pilotes à clonage
                        foreach (var car in cars)
                        {
                            if (drivers != null)
                            {
                                car.Drivers = drivers.Where(x => x.CarId == car.Id);
                                foreach (var drv in car.Drivers)
                                {
                                    drv.Id = 0;
                                    drv.CarId = 0;
                                }
                            }

                            // reset id + update event id
                            car.Id = 0;
                            car.EventId = newEvent.Id;
                        }
                        // An error from saving cars stops the copy with nulls.
                        Mdl.SrvCarDriver.SetCars(cars, out err);
                        if (!string.IsNullOrEmpty(err))
                        {
                            err = $"Unable to copy the cars associated to the event {eventId}. {err}";
                            return (null, null);
                        }
                    }

                    // duplique classes
                    var classes = Mdl.SrvClass.GetAllClass(eventId)?.ToArray();
                    // When the class list is null, no class is copied and the copy goes on. An
                    // error from SetClass ends it with nulls.
                    if (classes != null)
                    {
                        // reset id + update event id
                        foreach (var @class in classes)
                        {
                            @class.Id = 0;
                            @class.EventId = newEvent.Id;
                        }
                        Mdl.SrvClass.SetClass(classes, out err);
                        if (!string.IsNullOrEmpty(err))                        
                        {
                            err = $"Unable to copy the classes associated to the event {eventId}. {err}";
                            return (null, null);
                        }                        
                    }

                    // Sessions are read through GetAllSessionsByEvent, which gives null on a
                    // failure, so no session is copied in that case.
                    if(withSessions)
                    {
                        // duplique sessions & leurs datastreamconfig
                        var sessions = GetAllSessionsByEvent(eventId);
                        if (!sessions.IsNullOrEmpty())
                        {
                            foreach (Session srcSession in sessions)
                            {
                                if (srcSession != null)
                                {
                                    // The source id is kept because the data stream config is
                                    // looked up by the original session id after the session
                                    // itself has been reset and saved.
                                    long srcSessionId = srcSession.Id;
                                    // clonage de la session
                                    srcSession.Id = 0;
                                    srcSession.EventId = newEvent.Id;
                                    srcSession.ExternalId = null;
                                    srcSession.DateSession = srcSession.DateSession.AddTicks(dateDelta.Ticks); // décale dans le temps la nouvelle session (même décalage que l'évent original)
                                    srcSession.SetSessionCarList(null);
                                    // save
                                    var newSrcSession = _db.EventSessionRepo.SetSession(srcSession);

                                    if (newSrcSession != null)
                                    {
                                        // The cloned config gets the new session id on the row and
                                        // inside its serialized Config, so both refer to the
                                        // copied session.
                                        DataStreamConfig sourceConfig = _db.DataStreamConfigRepo.GetDataStreamConfig(srcSessionId);
                                        if (sourceConfig != null)
                                        {
                                            DataStreamConfig newSourceConfig = sourceConfig.Clone() as DataStreamConfig;
                                            newSourceConfig.SessionId = newSrcSession.Id;
                                            IDataStreamConfig dsConfig = DataStreamConfigFactory.DeserializeConfig(newSourceConfig.Config, (EDataStream)newSourceConfig.EDataStreamType) as IDataStreamConfig;
                                            if (dsConfig != null)
                                            {
                                                dsConfig.SessionId = newSrcSession.Id;
                                            }
                                            newSourceConfig.Config = DataStreamConfigFactory.SerializeConfig(dsConfig);

                                            _db.DataStreamConfigRepo.SetDataStreamConfig(newSourceConfig);
                                        }
                                    }
                                    else
                                    {
                                        err = $"Unable to copy the session {srcSessionId}";
                                        return (null, null);
                                    }
                                }
                            }
                        }
                    }

                    // Reached only when every step above succeeded.
                    _db.ReduceSize();
                    return (newEvent, newTrack);
                }
                else
                {
                    err = $"Unable to copy the event {eventId}";
                    return (null, null);
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("CopyEvent error " + ex.Message);
                err = ex.Message;
                return (null, null);
            }
        }

        public Session GetSession(long sessionId)
        {
            try
            {
                return _db.EventSessionRepo.GetSession(sessionId);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("GetSession error " + ex.Message);
                return null;
            }
        }

        public IEnumerable<Session> GetAllSessions()
        {
            try
            {
                return _db.EventSessionRepo.GetAllSessions();
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("GetAllSessions error " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Ids of zero or below give null, not an empty sequence.
        /// </summary>
        public IEnumerable<Session> GetAllSessionsByEvent(long eventId)
        {
            try
            {
                if (eventId <= 0)
                    return null;

                return _db.EventSessionRepo.GetAllSessionsByEvent(eventId);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("GetAllSessionsByEvent error " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A null session returns null with err left null. An exception returns null with its
        /// message in err.
        /// </summary>
        public Tuple<Session, Track, long> SetSession(Session session, out string err)
        {
            err = null;
            long offsetChronoInMs = 0;
            Track track = null;
            try
            {
                if (session == null) return null;

                return new(_db.EventSessionRepo.SetSession(session), track, offsetChronoInMs);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("SetSession error " + ex.Message);
                err = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Copies one session, and its data stream config when there is one, returning the saved
        /// session, the saved config or null, and a track element that is null.
        /// </summary>
        public (Session, DataStreamConfig, Track) CopySession(long sessionId, out string err, string sessionName = null, SessionType sessionType = SessionType.Not_Defined)
        {
            err = null;
            try
            {
                if (sessionId <= 0)
                    return (null, null, null);

                // récupération session source                
                var sourceSession = _db.EventSessionRepo.GetSession(sessionId);
                if (sourceSession == null)
                {
                    err = $"Unable to find the session {sessionId} to copy in database.";
                    return (null, null, null);
                }
                                
                DataStreamConfig newSourceConfig = null;

                // clonage de la session
                var newSession = sourceSession.Clone() as Session;
                newSession.Id = 0;
                // Unlike CopyEvent, the copy is set to the current UTC time instead of being
                // shifted by a delta from the source date.
                newSession.DateSession = DateTime.UtcNow;
                newSession.ExternalId = null;
                newSession.SetSessionCarList(null);
                // A given name replaces the source name. A null or empty one gives the source name
                // with "_Copy" added, so "Quali" becomes "Quali_Copy".
                if (!string.IsNullOrWhiteSpace(sessionName))
                {
                    newSession.Name = sessionName;
                }
                else
                {                   
                    newSession.Name = string.IsNullOrEmpty(sessionName) ? sourceSession.Name + "_Copy" : sessionName;
                }

                // Si none, conserver le type de la source
                if (sessionType == SessionType.Not_Defined)
                {
                    newSession.SessionType = sourceSession.SessionType;
                }
                else
                {
                    newSession.SessionType = sessionType;
                }
                

                // save
                newSession = _db.EventSessionRepo.SetSession(newSession);
                if (newSession != null)
                {
                    // The config is looked up by the source session id. When none exists, the new
                    // session is returned with a null config.
                    DataStreamConfig sourceConfig = _db.DataStreamConfigRepo.GetDataStreamConfig(sessionId);
                    if (sourceConfig != null)
                    {
                        newSourceConfig = sourceConfig.Clone() as DataStreamConfig;
                        newSourceConfig.SessionId = newSession.Id;
                        IDataStreamConfig dsConfig = DataStreamConfigFactory.DeserializeConfig(newSourceConfig.Config, (EDataStream)newSourceConfig.EDataStreamType) as IDataStreamConfig;
                        if (dsConfig != null)
                        {                            
                            dsConfig.SessionId = newSession.Id;                              
                        }
                        newSourceConfig.Config = DataStreamConfigFactory.SerializeConfig(dsConfig);

                        newSourceConfig = _db.DataStreamConfigRepo.SetDataStreamConfig(newSourceConfig);
                    }

                    return (newSession, newSourceConfig, null);
                }
                else
                {
                    err = $"Unable to copy the session {sessionId}";
                    return (null, null, null);
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("CopySession error " + ex.Message);
                err = ex.Message;
                return (null, null, null);
            }
        }

        /// <summary>
        /// Ids of zero or below return false without reaching the repository. An exception is
        /// logged and also gives false.
        /// </summary>
        public bool DeleteSession(long sessionId)
        {
            try
            {
                if (sessionId <= 0)
                    return false;

                return _db.EventSessionRepo.DeleteSession(sessionId, true);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("DeleteSession error " + ex.Message);
                return false;
            }
        }

    }
}
