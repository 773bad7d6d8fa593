/*
 * Declares import of a timing report file into a session by file type.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceTimingReport
{
    void AskImportTimingReport(string filePath, long sessionId, TimingReportFileType fileType);
}
