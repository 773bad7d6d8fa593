/*
 * Declares report requests by id: delete, rename, fetch one or all without content, and save,
 * which returns a view model Result.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceReport
{
    void AskDeleteReport(long reportId);
    IEnumerable<Report> AskGetAllReportWithoutContent();
    Report AskGetReport(long reportId);
    void AskRenameReport(long reportId, string reportName);
    Result<ReportViewModel> AskSaveReport(long rpId, string reportName, byte[] reportContent);
}
