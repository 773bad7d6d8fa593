/*
 * Applies a server reply about an event to the client model, updating dependent records first and
 * the event itself last. When the reply holds an event, it may remove one track, store a track,
 * store a default class and store updated sessions, each followed by its own MVP message shaped as
 * the matching reply type. Only then is the event stored and the whole result broadcast. An error
 * for this instance becomes a logged error and a notification instead, and exceptions are logged
 * as warnings.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetEvent : MvpServerResultTask<LorroRixClientModel, WcfMsgSetEvent>
    {
        public SrtSetEvent(WcfMsgSetEvent msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg is not null && Msg.Result is not null)
                {
                    // An error tagged with another instance id does not stop the payload below
                    // from being applied.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem ni = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = StaticNotifType.Server,
                            Title = StaticServerResultTask.ResultTitleEvent
                        };
                        Mdl.SendMvpMsg(CstRC.MPV_NEW_NOTIF, ni);

                        return;
                    }

                    Event evt = Msg.Result.Event;
                    // Without an event, nothing in the reply is applied, not even a deletion id,
                    // track, class or sessions.
                    if (evt is not null)
                    {
                        long deltid = Msg.Result.DeleteTrackId;
                        // Zero or negative ids mean no deletion. The deletion is applied before
                        // any track in the same reply is set.
                        if (deltid > 0)
                        {
                            Mdl.TrackManager.DeleteTrack(deltid);
                            Mdl.SendMvpMsg(CstRC.MPV_DELETE_TRACK, new WcfMsgDeleteTracks.Results([deltid], Guid.Empty, null));
                        }

                        // A track is taken only when it is a default track or its parent id equals
                        // the currently selected event id. A null ParentId never matches.
                        if (Msg.Result.Track is Track tr && (tr.IsDefault || (tr.ParentId is not null && tr.ParentId == Mdl.SrvContextSelector.CurrentEventId)))
                        {
                            Mdl.TrackManager.SetTrack(tr);
                            Mdl.SendMvpMsg(CstRC.MPV_SET_TRACK, new WcfMsgSetTracks.Results([tr], Guid.Empty, null));
                        }

                        Class cl = Msg.Result.DefaultClass;
                        if (cl is not null)
                        {
                            Mdl.ClassManager.SetClass(cl);
                            Mdl.SendMvpMsg(CstRC.MPV_SET_CLASS, new WcfMsgSetClass.Results([cl], Guid.Empty, null, null));
                        }

                        IEnumerable<Session> sessions = Msg.Result.SessionsUpdated;
                        if (sessions is not null)
                        {
                            Session cursn = null;
                            foreach (Session s in sessions)
                            {
                                Mdl.SessionManager.SetSession(s);

                                // Every session is stored, but only the one matching the current
                                // session id is announced. If several match, the last one seen is
                                // sent.
                                if (s.Id == Mdl.SrvContextSelector.CurrentSessionId)
                                {
                                    cursn = s;
                                }
                            }

                            if (cursn is not null)
                            {
                                // Passes the reply's instance id along, unlike the track and class
                                // messages, which use Guid.Empty.
                                Mdl.SendMvpMsg(CstRC.MPV_SET_SESSION, new WcfMsgSetSession.Results(cursn, Msg.Result.InstanceId, null, 0L, null));
                            }
                        }

                        // The event is stored only after its track, class and sessions, and just
                        // before the result is broadcast.
                        Mdl.EventManager.SetEvent(evt);

                        Mdl.SendMvpMsg(CstRC.MPV_SET_EVENT, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + CstRC.TASK_EXEC_EXCEPTION + ex.Message);
            }
        }
    }
}
