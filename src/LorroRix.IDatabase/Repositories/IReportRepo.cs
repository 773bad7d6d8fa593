/*
 * Reports are read one by id, or listed through GetReportsWithoutContent. Renaming also takes a
 * date, and IsReportNameExist checks a name against a report id.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface IReportRepo
{
    Report GetReport(long id);
    IEnumerable<Report> GetReportsWithoutContent();
    Report SetReport(Report report);
    Report UpdateReportName(long reportId, string reportName, DateTime lud);
    bool IsReportNameExist(long rpId, string name);
    bool DeleteReport(long id);
}
