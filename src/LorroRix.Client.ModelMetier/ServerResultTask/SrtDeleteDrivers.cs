/*
 * Applies a server's answer to a driver-deletion request to the client model. When the result
 * carries an error for this client instance, ExecuteTask logs it, shows a GUI notification and
 * sends the drivers-deleted message with the failed result. Otherwise it removes each listed
 * driver id through the driver manager and sends that message once. Exceptions are caught and
 * logged as warnings.
 */
using System;
using Atom;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData.WcfMessages;
using Atom.Network.Rpc;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteDrivers : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteDrivers>
    {

        public SrtDeleteDrivers(WcfMsgDeleteDrivers msg) : base(msg)
        {
        }
        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {                    
                    // The failure path needs both a non-empty ErrorMsg and a matching InstanceId.
                    // An error reported for another instance falls to the else branch, which
                    // deletes whatever ids the result lists.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notification = new NotificationItem()
                        {
                            NotificationSource = NotificationItem.Src_ClientModel,
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            Title = LorroRixResources.UserCommunication_Ttl_DelDriversOnServError,
                        };

                        //NewNotification
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_SHOWNEWNOTIFICATIONINGUI, notification);

                        //DriversDeleted (unsuccessfull)
                        Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_DRIVERSDELETED, Msg.Result);

                        return;
                    }
                    else
                    {
                        // A null or empty id array deletes nothing and sends no message. For ids
                        // {4, 7}, driver 4 is deleted, then driver 7, and then one message is
                        // sent.
                        long[] drivers = Msg.Result.DriverIds;
                        // Get the result
                        if (!EnumerableTools.IsNullOrEmpty(drivers))
                        {
                            foreach (long driverId in drivers)
                            {
                                // First delete the driver in the Manager
                                Mdl.DrvManager.DeleteDriver(driverId);
                            }

                            //DriversDeleted
                            Mdl.SendMvpMsg(MessageDefaultIDs.MVP_MSG_DRIVERSDELETED, Msg.Result);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Drivers removed before the exception stay removed, and no deleted message goes
                // out.
                Mdl.Logger.Warn(this.GetType().Name + Resources.ServerResultTask_Warn_ResultWarning + ex.Message);
            }
        }
    }
}
