/*
 * Handles a server's report-deletion result. An error meant for this instance is logged and shown
 * as a notification; otherwise a positive report id is forwarded to listeners. No manager is
 * updated here, and the error path sends no end message, unlike the list-based deletion tasks.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteReport : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteReport>
    {

        #region Methods

        #region Public

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg != null) && (Msg.Result != null))
                {
                    // An error from another instance reaches the else branch and is judged only by
                    // the report id test.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && (Mdl.InstanceID == Msg.Result.InstanceId))
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);
                        NotificationItem nI = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = $"{typeof(LorroRixClientModel)}",
                            Title = WcfMsgDeleteReport.Title
                        };
                        Mdl.SendMvpMsg(LorroRixClientModel.DisplayNotification, nI);
                    }
                    else
                    {
                        // Only the id is sent, not the whole result. Zero or negative ids send
                        // nothing, so listeners get no end message for them.
                        if (Msg.Result.ReportId > 0)
                            Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteReport, Msg.Result.ReportId);

                    }
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn($"{GetType().Name}: " + e.Message);
            }
        }

        #endregion

        #endregion

        #region Constructors

        public SrtDeleteReport(WcfMsgDeleteReport msg) : base(msg)
        {
        }
        #endregion
    }
}
