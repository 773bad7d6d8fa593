/*
 * Wraps report storage on the server behind WCF requests: listing, fetching one, saving, deleting,
 * renaming, and asking for report data with the reply delivered as a message. Fetch and save use
 * synchronous calls and cast the reply to the expected generic Message type. A failed send, an
 * unexpected reply type or an exception yields null, or a failed Result, after logging rather than
 * throwing. Delete, rename and AskReportDatas use plain sends, so their outcomes are not seen
 * here. AskSaveReport validates input, builds the Report and goes through AskSetReportSynchrone,
 * converting the returned Report into a ReportViewModel.
 */
using System;
using System.Collections.Generic;
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceReport : Service<LorroRixClientModel>, IServiceReport
    {
        #region Constructors

        public ServiceReport()
        {

        }

        #endregion

        #region IServiceReport

        /// <summary>
        /// Returns null, not an empty sequence, when the send fails, the reply has another type or
        /// an exception is thrown, so callers must check for null.
        /// </summary>
        public IEnumerable<Report> AskGetAllReportWithoutContent()
        {
            try
            {
                WcfMsgGetAllReport wcfMsgGetAllReport = new WcfMsgGetAllReport();
                Atom.Network.Rpc.ClientSendServerResult clientSendServerResult = Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsgGetAllReport);
                if (clientSendServerResult.SendMsgSuccess)
                {
                    // The as-cast yields null if the reply is not Message<long,
                    // IEnumerable<Report>>, and the null-conditional then returns null instead of
                    // throwing.
                    var wcfMsg = clientSendServerResult.ResultMessage as Atom.Network.Rpc.Message<long, IEnumerable<Report>>;
                    return wcfMsg?.Result;
                }
                return null;
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
                return null;
            }
        }

        /// <summary>
        /// Same pattern as the list request with a Message&lt;long, Report&gt; reply; every failure
        /// path returns null, so a caller cannot tell a failed send from an unexpected reply.
        /// </summary>
        public Report AskGetReport(long reportId)
        {
            try
            {
                WcfMsgGetReport wcfMsgGetReport = new WcfMsgGetReport(reportId);
                Atom.Network.Rpc.ClientSendServerResult clientSendServerResult = Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsgGetReport);
                if (clientSendServerResult.SendMsgSuccess)
                {
                    var wcfMsg = clientSendServerResult.ResultMessage as Atom.Network.Rpc.Message<long, Report>;
                    return wcfMsg?.Result;
                }
                return null;
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
                return null;
            }
        }


        public Result<ReportViewModel> AskSaveReport(long rpId, string reportName, byte[] reportContent)
        {
            try
            {
                // Input is rejected before any network call, with distinct messages for a blank or
                // whitespace-only name and for a null or empty content array.
                if (String.IsNullOrWhiteSpace(reportName))
                    return Result.Fail<ReportViewModel>("Name invalid");

                if (EnumerableTools.IsNullOrEmpty(reportContent))
                    return Result.Fail<ReportViewModel>("Content is null");

                // The name is trimmed and the update time is set to the client's UTC clock. rpId
                // goes into the report Id unchanged.
                Report? report = AskSetReportSynchrone(new Report() { Id = rpId, LastUpdateDateUtc = DateTime.UtcNow, Name = reportName.Trim(), ReportContent = reportContent });

                // The view model takes its id, name and date from the Report the server returned,
                // so the caller sees the server's values rather than the ones sent.
                if (report != null)
                    return Result.Ok(new ReportViewModel()
                    {
                        ReportId = report.Id,
                        ReportName = report.Name,
                        LastUpdateDateUtc = report.LastUpdateDateUtc,
                    });
                // A null reply becomes a failure with an empty message, unlike the exception path,
                // whose message includes the exception text.
                return Result.Fail<ReportViewModel>(string.Empty);
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " AskSaveReport " + ex.Message);
                return Result.Fail<ReportViewModel>("Save failed " + ex.Message);
            }
        }

        public Report? AskSetReportSynchrone(Report report)
        {
            try
            {
                WcfMsgSetReport wcfMsgSetReport = new WcfMsgSetReport(new WcfMsgSetReport.Arguments(report, Mdl.InstanceID));
                Atom.Network.Rpc.ClientSendServerResult clientSendServerResult = Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsgSetReport);
                // Both flags must hold, the call having run synchronously and the send having
                // succeeded; otherwise null is returned.
                if (clientSendServerResult.IsSynchroneCall && clientSendServerResult.SendMsgSuccess)
                {
                    var wcfMsg = clientSendServerResult.ResultMessage as Atom.Network.Rpc.Message<WcfMsgSetReport.Arguments, WcfMsgSetReport.Results>;
                    // Null if the reply is of another type, has no Results, or its Results carry
                    // no Report.
                    return wcfMsg?.Result?.Report;
                }
                return null;
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
                return null;
            }
        }

        public void AskDeleteReport(long reportId)
        {
            try
            {
                WcfMsgDeleteReport wcfMsgDeleteReport = new WcfMsgDeleteReport(new WcfMsgDeleteReport.Arguments(reportId, Mdl.InstanceID));
                // Sent with SendWcfMsg instead of the synchronous variant, so no reply is awaited
                // and only exceptions thrown by the send itself are caught and logged.
                Mdl.SrvWcfClient.SendWcfMsg(wcfMsgDeleteReport);
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);

            }
        }

        public void AskRenameReport(long reportId, string reportName)
        {
            // A blank name or an id of 0 or less returns silently with nothing logged, whereas
            // AskDeleteReport sends any id.
            if (String.IsNullOrWhiteSpace(reportName) || reportId <= 0)
                return;

            try
            {
                WcfMsgRenameReport wcfMsgRenameReport = new WcfMsgRenameReport(new WcfMsgRenameReport.Arguments(reportId, reportName, Mdl.InstanceID));
                Mdl.SrvWcfClient.SendWcfMsg(wcfMsgRenameReport);
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);

            }
        }

        /// <summary>
        /// Asks for the report with its content; the reply arrives as a message.
        /// </summary>
        public void AskReportDatas(long reportId)
        {
            try
            {
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetReport(reportId));
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
            }
        }

        #endregion
    }
}
