/*
 * Applies the server's reply to a custom value deletion. Each returned value id is removed from
 * the custom value manager, and then the result is forwarded once for the whole batch. An error
 * reply carrying this client's InstanceID is shown as a notification and also forwarded, without
 * removing anything. Exceptions are logged and swallowed.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteCustomValues : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteCustomValues>
    {
        public SrtDeleteCustomValues(WcfMsgDeleteCustomValues msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    // Only errors tagged with this instance end the task here; an error from
                    // another instance falls through to the deletion steps.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem error = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = "Data Server",
                            Title = "Custom value(s) cannot be deleted"
                        };

                        Mdl.SendMvpMsg(LorroRixMsgType.NotificationItem, error);

                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteCustomValuesResult, Msg.Result);

                        return;
                    }

                    var valueIds = Msg.Result.CustomValueIds;
                    // A null or empty id list sends no result message at all.
                    if (!valueIds.IsNullOrEmpty())
                    {
                        foreach (var valueId in valueIds)
                        {
                            Mdl.CustomValueManager.DeleteCustomValue(valueId);
                        }

                        // The result is sent after the loop, so its handlers run only after every
                        // value in the list has been removed.
                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteCustomValuesResult, Msg.Result);
                    }
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + ": Catch Exception, message = " + e.Message);
            }
        }
    }
}
