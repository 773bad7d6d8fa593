/*
 * Copies the custom views returned by the server into the custom view manager through SetView, one
 * per item, then broadcasts with no payload that all custom views are set. A null message or
 * result stops the task without touching the manager or notifying. Exceptions are logged as
 * warnings prefixed with the type name.
 */
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;

using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllCustomViews : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllCustomViews>
    {
        public SrtGetAllCustomViews(WcfMsgGetAllCustomViews msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<CustomView> result = Msg.Result;
                    if (result == null)
                        return;

                    foreach (var customView in result)
                    {
                        // An empty result skips this loop but still reaches the broadcast.
                        Mdl.CustomViewManager.SetView(customView);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_CUSTOM_VIEWS_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
