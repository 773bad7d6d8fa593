/*
 * Handles a server result carrying an asynchronously produced report. An error tagged with this
 * client's instance id is logged, raised as an error notification, and ends the task. Otherwise
 * the report is passed to listeners in one MVP message. Any exception is logged as a warning and
 * swallowed.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetReport : MvpServerResultTask<LorroRixClientModel, WcfMsgSetReport>
    {
        #region CONSTRUCTORS

        public SrtSetReport(WcfMsgSetReport msg) : base(msg)
        { }

        #endregion
        #region METHODS

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg is not null) && (Msg.Result is not null))
                {
                    // An error tagged with another instance's id is not reported here, so the
                    // report below is still forwarded.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notif =
                            new()
                            {
                                Date = DateTime.Now,
                                Level = NotificationItem.NotificationLevel.Error,
                                Message = Msg.Result.ErrorMsg,
                                NotificationSource = "RceCTRLClient",
                                Title = "AsyncReport Error"
                            };
                        Mdl.SendMvpMsg("ErrorNotificationReceived", notif);

                        return;
                    }

                    if (Msg.Result is not null)
                    {
                        // Only the Report value is sent, not the whole result as the other result
                        // tasks do; it is forwarded without a null check.
                        Mdl.SendMvpMsg("SwmAsyncReportReceived", Msg.Result.Report);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(this.GetType().Name + " : " + ex.Message);
            }
        }

        #endregion
    }
}
