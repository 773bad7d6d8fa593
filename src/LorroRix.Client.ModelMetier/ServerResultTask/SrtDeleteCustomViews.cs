/*
 * Applies the server's reply to a view deletion. Each returned view id is removed from the custom
 * view manager, and one result message follows for the batch. An error reply from this client's
 * instance produces a notification and the forwarded result instead, with nothing removed. An
 * exception is logged as a warning; deletions already made stay in place and the result message is
 * skipped.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteCustomViews : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteCustomViews>
    {
        public SrtDeleteCustomViews(WcfMsgDeleteCustomViews msg) : base(msg)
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
                            Title = "View(s) cannot be deleted"
                        };

                        Mdl.SendMvpMsg(LorroRixMsgType.NotificationItem, error);

                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteCustomViewsResult, Msg.Result);

                        return;
                    }

                    var viewIds = Msg.Result.CustomViewIds;
                    // A null or empty id list means no views are removed and no result is sent.
                    if (!viewIds.IsNullOrEmpty())
                    {
                        foreach (var viewId in viewIds)
                        {
                            Mdl.CustomViewManager.DeleteView(viewId);
                        }

                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteCustomViewsResult, Msg.Result);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the caller of ExecuteTask does not see the
                // failure.
                Mdl.Logger.Warn(GetType().Name + ": Catch Exception, message = " + e.Message);
            }
        }
    }
}
