/*
 * Loads every custom field definition returned by the server into the custom field manager, one
 * call per item. It then broadcasts, with no payload, that the set is complete. A null message or
 * result leaves the manager untouched and sends nothing. Any exception is caught and logged as a
 * warning with the task's type name.
 */
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;

using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllCustomFields : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllCustomFields>
    {
        public SrtGetAllCustomFields(WcfMsgGetAllCustomFields msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<CustomField> result = Msg.Result;
                    // This early exit also skips the broadcast, so listeners get no signal when
                    // the result is missing.
                    if (result == null)
                        return;

                    foreach (var customField in result)
                    {
                        Mdl.CustomFieldManager.SetCustomField(customField);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_CUSTOM_FIELDS_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
