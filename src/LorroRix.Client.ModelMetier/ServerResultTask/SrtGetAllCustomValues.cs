/*
 * Stores each custom value from the server's reply in the custom value manager and broadcasts that
 * all are set. Exceptions are caught and logged as warnings.
 */
using System;
using Atom.Network.Rpc;

using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllCustomValues : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllCustomValues>
    {
        public SrtGetAllCustomValues(WcfMsgGetAllCustomValues msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    // A null result returns before anything is stored or broadcast.
                    if (Msg.Result == null)
                        return;

                    foreach (var customValue in Msg.Result)
                    {
                        Mdl.CustomValueManager.SetCustomValue(customValue);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_CUSTOM_VALUES_SET, Msg.Result);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
