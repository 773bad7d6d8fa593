/*
 * Applies the server's reply to a custom field deletion. Each returned field id is removed from
 * the field manager, every custom value tied to that field is removed as well, and then the result
 * is forwarded. An error carrying this client's InstanceID is shown as a notification and
 * forwarded instead. Exceptions are logged as warnings and swallowed.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteCustomFields : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteCustomFields>
    {
        public SrtDeleteCustomFields(WcfMsgDeleteCustomFields msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem error = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = "Data Server",
                            Title = "Custom field(s) cannot be deleted"
                        };

                        Mdl.SendMvpMsg(LorroRixMsgType.NotificationItem, error);

                        // Forwarding the result on the error path lets the result handlers run on
                        // failure as well as on success.
                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteCustomFieldsResult, Msg.Result);

                        return;
                    }

                    var fieldIds = Msg.Result.CustomFieldIds;
                    // With a null or empty id list, nothing is removed and no result message is
                    // sent.
                    if (!fieldIds.IsNullOrEmpty())
                    {
                        foreach (var fieldId in fieldIds)
                        {
                            Mdl.CustomFieldManager.DeleteCustomField(fieldId);
                            // Values are cleared by field, so none remain for a deleted field.
                            Mdl.CustomValueManager.DeleteAllCustomValueByCustomField(fieldId);
                        }

                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteCustomFieldsResult, Msg.Result);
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
