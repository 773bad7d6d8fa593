/*
 * Sends event and session requests to a server through the model's WCF client, and reads cached
 * events and sessions back from the model's managers. Each Ask method builds a message whose
 * arguments carry Mdl.InstanceID, sends it, and on an exception only logs a warning, so callers
 * get no error signal. AskLoadEventsFromDbFile is the one Ask method that waits for and returns a
 * reply. The Get methods send nothing and return whatever the managers hold at the time of the
 * call.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;
using System.Linq;
using static LorroRix.ObjectData.WcfMessages.WcfMsgSetSession;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceEventSession : Atom.Mvp.Service<LorroRixClientModel>, IServiceEventSession
    {
        public ServiceEventSession()
        { }

        /// <summary>
        /// These three properties read through Mdl on every access rather than keeping a copy, so
        /// they follow any manager the model swaps in.
        /// </summary>
        public IEventManager EventMng => Mdl.EventManager;
        public ISessionManager SessionMng => Mdl.SessionManager;
        public IDataStreamConfigManager DataStreamConfigManager => Mdl.DataStreamConfigManager;

        #region Event
        /// <summary>
        /// Fire-and-forget request; nothing is returned.
        /// </summary>
        public void AskAllEvents()
        {
            try
            {
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllEvents());
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// A null event is ignored without logging. When sendSynchrone is true the synchronous send
        /// is used, but its result is discarded, so the caller still learns nothing about success.
        /// </summary>
        public void AskSetEvent(Event ev, long trackId, bool adjustSessionsDates, bool sendSynchrone = false)
        {
            if (ev == null)
                return;

            try
            {
                // A trackId of zero or less is sent as null, so 0 and -3 both mean no track, while
                // 7 is sent as 7.
                var args = new WcfMsgSetEvent.Arguments(ev, trackId <= 0 ? (long?)null : trackId, adjustSessionsDates, Mdl.InstanceID);
                var msg = new WcfMsgSetEvent(args);
                if (sendSynchrone)
                    Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
                else
                    Mdl.SrvWcfClient.SendWcfMsg(msg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        public void AskDeleteEvent(long eventId)
        {
            // Ids of zero or less are ignored without sending or logging.
            if (eventId <= 0)
                return;

            try
            {
                var args = new WcfMsgDeleteEvent.Arguments(eventId, Mdl.InstanceID);
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgDeleteEvent(args));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Neither eventId nor dbFilePath is checked here, unlike the delete and copy requests.
        /// </summary>
        public void AskImportEvent(long eventId, string dbFilePath)
        {
            try
            {
                var args = new WcfMsgImportEvent.Arguments(dbFilePath, eventId, Mdl.InstanceID);
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgImportEvent(args));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Blocks on a synchronous send and turns the reply into a Result, so the caller can tell
        /// failure from an empty file.
        /// </summary>
        public Result<IEnumerable<Event>> AskLoadEventsFromDbFile(string dbFilePath)
        {
            try
            {
                var args = new WcfMsgLoadEventsFromDbFile.Arguments(dbFilePath, Mdl.InstanceID);
                var retResult = Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgLoadEventsFromDbFile(args));
                // Anything other than a synchronous call that was sent successfully and answered
                // with a WcfMsgLoadEventsFromDbFile reply falls through to the generic failure
                // below.
                if (retResult.IsSynchroneCall && retResult.SendMsgSuccess)
                {
                    var retMsg = retResult.ResultMessage as WcfMsgLoadEventsFromDbFile;
                    if (retMsg != null)
                    {
                        // A non-empty server error message takes priority and becomes the failure
                        // text.
                        if (!string.IsNullOrEmpty(retMsg.Result?.ErrorMsg))
                            return Result.Fail<IEnumerable<Event>>(retMsg.Result.ErrorMsg);

                        var events = new List<Event>();
                        // A null or empty event list still yields Ok with an empty list.
                        if (!retMsg.Result.Events.IsNullOrEmpty())
                        {
                            // Events are sorted by DateEvent, earliest first, before they are
                            // returned.
                            foreach (var ev in retMsg.Result.Events.OrderBy(e => e.DateEvent))
                                events.Add(ev);
                        }

                        return Result.Ok<IEnumerable<Event>>(events);
                    }
                }
                return Result.Fail<IEnumerable<Event>>("Internal error");
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
                // The exception text is appended directly after "Internal error" with no
                // separator.
                return Result.Fail<IEnumerable<Event>>("Internal error" + ex.Message);
            }
        }

        /// <summary>
        /// Reads the local event cache; no request is sent.
        /// </summary>
        public IEnumerable<Event> GetAllEvents()
        {
            return EventMng.GetAllEvents();
        }

        public void AskCopyEvent(long eventId, bool withSessions)
        {
            // Ids of zero or less are ignored without sending or logging.
            if (eventId <= 0)
                return;

            try
            {
                var args = new WcfMsgCopyEvent.Arguments(eventId, withSessions, Mdl.InstanceID);
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgCopyEvent(args));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }
        #endregion

        #region Session

        public void AskAllSessions()
        {
            try
            {
                // An event id of 0 asks for the sessions of all events.
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllSessions(0));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        public void AskAllSessionsByEvent(long eventId)
        {
            try
            {
                // eventId is not checked, so passing 0 sends the same request as AskAllSessions.
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllSessions(eventId));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        public void AskSetSession(Session session, bool sendSynchrone = false)
        {
            if (session == null)
                return;

            try
            {
                // Mutates the caller's session before it is sent. A Duration session has
                // SessionDistance zeroed and a Distance session has SessionDuration zeroed. Any
                // other DurationType is sent unchanged.
                if (session.DurationType == LorroRix.StaticData.DurationType.Duration)
                    session.SessionDistance = 0;
                else if (session.DurationType == LorroRix.StaticData.DurationType.Distance)
                    session.SessionDuration = 0;

                // Arguments resolves to WcfMsgSetSession.Arguments through the static using. As in
                // AskSetEvent, the synchronous result is discarded.
                if (sendSynchrone)
                    Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgSetSession(new Arguments(session, Mdl.InstanceID)));
                else
                    Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgSetSession(new Arguments(session, Mdl.InstanceID)));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        public void AskCopySession(long sessionId)
        {
            // Ids of zero or less are ignored without sending or logging.
            if (sessionId <= 0)
                return;

            try
            {
                var args = new WcfMsgCopySession.Arguments(sessionId, Mdl.InstanceID);
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgCopySession(args));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        public void AskDeleteSession(long sessionId)
        {
            // Ids of zero or less are ignored without sending or logging.
            if (sessionId <= 0)
                return;

            try
            {
                var args = new WcfMsgDeleteSession.Arguments(sessionId, Mdl.InstanceID);
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgDeleteSession(args));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Reads the local session cache; no request is sent.
        /// </summary>
        public IEnumerable<Session> GetAllSessions()
        {
            return SessionMng.GetAllSessions();
        }

        /// <summary>
        /// No id check is made; the filter is left entirely to the session manager.
        /// </summary>
        public IEnumerable<Session> GetAllSessionsByEvent(long eventId)
        {
            return SessionMng.GetAllSessionsByEvent(eventId);
        }
        #endregion
    }
}
