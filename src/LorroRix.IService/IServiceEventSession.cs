/*
 * Manages events and their sessions by getting, listing, saving, deleting and copying them. Saving
 * an event takes an adjustSessionsDates flag and hands back a new class and the updated sessions.
 * Copying an event returns its track as well and can include its sessions. Copying a session
 * returns its stream config and track, and takes an optional name and session type.
 */
using System;
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.IService
{
    public interface IServiceEventSession : Atom.Mvp.IService
    {
        // event
        Event GetEvent(long eventId);
        IEnumerable<Event> GetAllEvents();
        Event SetEvent(Event ev, bool adjustSessionsDates, out Class newClass, out IEnumerable<Session> sessionsUpdated, out string err);
        bool DeleteEvent(long eventId);
        (Event, Track) CopyEvent(long eventId, bool withSessions, out string err);

        // session
        Session GetSession(long sessionId);
        IEnumerable<Session> GetAllSessions();
        IEnumerable<Session> GetAllSessionsByEvent(long eventId);
        Tuple<Session, Track, long> SetSession(Session session, out string err);
        (Session, DataStreamConfig, Track) CopySession(long sessionId, out string err, string sessionName = null, SessionType sessionType = SessionType.Not_Defined);
        bool DeleteSession(long sessionId);
    }
}
