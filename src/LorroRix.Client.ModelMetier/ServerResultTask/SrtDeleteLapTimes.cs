/*
 * Applies a server's answer to a lap-time deletion request to the client model. An error for this
 * client instance is logged, shown as a notification and forwarded in the lap-times-deleted
 * message. Otherwise each listed lap is looked up, deleted from the lap-time manager, and has its
 * custom values removed by car, session and lap number. The message is then sent once, and
 * exceptions are logged as warnings.
 */
using System;
using Atom;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Network.Rpc;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteLapTimes : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteLapTimes>
    {
        public SrtDeleteLapTimes(WcfMsgDeleteLapTimes msg) : base(msg)
        {
        }
        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    // Errors carrying another InstanceId skip this branch and still drive the
                    // deletions below.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notification = new NotificationItem()
                        {
                            NotificationSource = NotificationItem.Src_ClientModel,
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            Title = LorroRixResources.UserCommunication_Ttl_DelLapOnServError,
                        };

                        //NewNotification
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_SHOWNEWNOTIFICATIONINGUI, notification);

                        //LapTimesDeleted (unsuccessfull)
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_LAPTIMESDELETED, Msg.Result);

                        return;
                    }

                    long[] lapTimes = Msg.Result.LapTimes;

                    if (!EnumerableTools.IsNullOrEmpty(lapTimes))
                    {
                        foreach (long lapId in lapTimes)
                        {
                            // The lap is fetched before deletion so that its CarId, SessionId and
                            // LapNumber remain available for the custom-value cleanup.
                            LapTime lap = Mdl.LapTimeManager.GetLapTime(lapId);

                            // An id the manager returns no lap for is skipped. The deleted message
                            // is still sent once the loop ends, even if every id was skipped.
                            if (lap != null)
                            {
                                // First delete the lap in the Manager
                                Mdl.LapTimeManager.DeleteLapTime(lapId);                                
                                Mdl.CustomValueManager.DeleteAllCustomValueByLap(lap.CarId, lap.SessionId, lap.LapNumber);                             
                            }
                        }

                        //LapTimesDeleted
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_LAPTIMESDELETED, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Laps removed before the exception stay removed, and no message is sent.
                Mdl.Logger.Warn(this.GetType().Name + Resources.ServerResultTask_Warn_ResultWarning + ex.Message);
            }
        }
    }
}
