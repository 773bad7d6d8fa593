/*
 * Reads, saves, renames and deletes reports in SQLite. Listing and renaming read only Id, Name and
 * LastUpdateDateUtc, so the rest of the report is not loaded.
 */
using Atom.Core;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using LorroRix.DatabaseSqlite.Model;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class ReportRepo(SQLiteConnection dbConnection) : BaseRepoSqlite(dbConnection), IReportRepo
{
    #region PUBLIC METHODS

    public Report GetReport(long id)
    {
        return id <= 0 ? null : Db.Find<ReportDB>(id);
    }

    public IEnumerable<Report> GetReportsWithoutContent()
    {
        // Columns not selected keep their default values in the returned reports.
        return GetAllByQuery<Report, ReportDB>("Select Id, Name, LastUpdateDateUtc from Report");
    }

    public bool DeleteReport(long id)
    {
        return id > 0 && DeleteEntity<ReportDB>(id);
    }

    public Report SetReport(Report report)
    {
        return report == null ? null : SetEntity<Report, ReportDB>(report);
    }

    public Report UpdateReportName(long reportId, string reportName, DateTime lud)
    {
        // The lookup result is checked only for null before the update runs.
        var result = GetAllByQuery<Report, ReportDB>("Select Id, Name, LastUpdateDateUtc from Report where Id = ?", reportId);
        
        if (result == null)
            return null;

        // The update runs inside ExecuteSqlInTransaction and counts only if it changed at least
        // one row. The returned Report is built from the arguments, not read back.
        if (ExecuteSqlInTransaction(() => Db.Execute("update Report set Name = ?, LastUpdateDateUtc = ? where Id = ? ", reportName, lud, reportId) > 0))
        {
            return new Report() { Id = reportId, Name = reportName, LastUpdateDateUtc = lud };
        }

        return null;

    }

    public bool IsReportNameExist(long rpId, string name)
    {
        // The report's own id is excluded, so keeping its current name does not count as a clash.
        return !GetAllByQuery<Report, ReportDB>("Select Id, name, lastUpdateDateUtc from Report where name = ? and id <> ?", name, rpId).IsNullOrEmpty();
    }

    #endregion PUBLIC METHODS
}
