/*
 * Lists reports without their content, fetches one in full by id, and saves, deletes or renames
 * one, with an error message out.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.IService
{
    public interface IServiceReport : Atom.Mvp.IService
    {
        IEnumerable<Report> GetAllReportWithoutContent();
        Report GetReport(long reportId);
        Report SetReport(Report report, out string errMsg);
        bool DeleteReport(long reportId, out string errMsg);
        Report RenameReport(long reportId, string reportName, out string err);
    }
}
