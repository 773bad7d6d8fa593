/*
 * Applies a server's answer to an event-deletion request to the client model, cascading the delete
 * through each manager that holds data tied to the event. On an error for this client instance it
 * logs the error, notifies the GUI and sends the event-deleted message with the failed result.
 * Otherwise, for a positive event id, it removes the event, its tracks and custom views, each
 * session with its per-session data, each car with its per-car data, and then the event's custom
 * fields and classes. The event-deleted message is sent last.
 */
using System;
using Atom;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData.WcfMessages;
using Atom.Network.Rpc;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteEvent : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteEvent>
    {
        public SrtDeleteEvent(WcfMsgDeleteEvent msg) : base(msg)
        {

        }
        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    // Only an error tagged with this instance's id stops the cascade. A result
                    // with another instance's error and a positive EventId still deletes
                    // everything locally.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notification = new NotificationItem()
                        {
                            NotificationSource = NotificationItem.Src_ClientModel,
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            Title = LorroRixResources.UserCommunication_Ttl_DelEventOnServError,
                        };

                        //NewNotification
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_SHOWNEWNOTIFICATIONINGUI, notification);

                        //EventDeleted (unsuccessfull)
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_EVENTDELETED, Msg.Result);

                        return;
                    }

                    long eventId = Msg.Result.EventId;

                    // An EventId of zero or below skips every deletion and sends no message.
                    if (eventId > 0)
                    {
                        // First delete the event in the Manager
                        Mdl.EventManager.DeleteEvent(eventId);
                        Mdl.TrackManager.DeleteTrackByEventId(eventId);
                        Mdl.CustomViewManager.DeleteViewByEventId(eventId);
                        // Sessions are looked up by event id after the event itself has already
                        // been removed from the event manager.
                        var sessions = Mdl.SessionManager.GetAllSessionsByEvent(eventId);
                        if (!EnumerableTools.IsNullOrEmpty(sessions))
                        {
                            foreach (var session in sessions)
                            {
                                long sessionId = session.Id;                                
                                Mdl.DataStreamConfigManager.DeleteDataStreamConfig(sessionId);
                                Mdl.SessionManager.DeleteSession(sessionId);
                                Mdl.RaceMsgManager.DeleteRaceMessageBySession(sessionId);
                                Mdl.RaceItemManager.DeleteRaceItemBySession(sessionId);
                                Mdl.CustomValueManager.DeleteAllCustomValueBySession(sessionId);
                            }
                        }
                        // Cars are gathered only after all sessions are cleared. Each car takes
                        // its drivers, in/out, speed, intermediate and lap times, and custom
                        // values with it.
                        var cars = Mdl.CarManager.GetAllCarsByEvent(eventId, false);
                        if (!EnumerableTools.IsNullOrEmpty(cars))
                        {
                            foreach (var car in cars)
                            {
                                long carId = car.Id;
                                Mdl.DrvManager.DeleteDriverByCar(carId);
                                Mdl.CarManager.DeleteCar(carId);
                                Mdl.InOutManager.DeleteInOutTimeByCar(carId);
                                Mdl.SpeedAcManager.DeleteSpeedAcByCar(carId);
                                Mdl.InterManager.DeleteInterTimeByCar(carId);
                                Mdl.LapTimeManager.DeleteLapTimeByCar(carId);
                                Mdl.CustomValueManager.DeleteAllCustomValueByCar(carId);
                            }
                        }
                        // Custom fields and classes go only after every car. The message is sent
                        // only when the whole cascade finishes, so an exception midway leaves the
                        // earlier deletions in place and sends nothing.
                        Mdl.CustomFieldManager.DeleteAllCustomFieldByEvent(eventId);
                        Mdl.ClassManager.DeleteClassByEvent(eventId);

                        //EventDeleted
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_EVENTDELETED, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(this.GetType().Name + Resources.ServerResultTask_Warn_ResultWarning + ex.Message);
            }
        }
    }
}
