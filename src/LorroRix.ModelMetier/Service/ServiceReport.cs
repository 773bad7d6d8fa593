/*
 * Reads, saves, renames and deletes reports through the database's report repository, logging
 * exceptions and returning null or false instead of throwing. Saving and renaming both make the
 * name unique by appending an increasing suffix until the repository reports it as free.
 */
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;
using Atom.Mvp;

namespace LorroRix.ModelMetier.Service;

public class ServiceReport : global::Atom.Mvp.Service<LorroRixModel>, global::LorroRix.IService.IServiceReport, global::Atom.Mvp.IService
{
	private readonly IDbManager _db;

	public ServiceReport(IDbManager db)
	{
		_db = db;
	}

	/// <summary>
	/// Null means the repository call threw.
	/// </summary>
	public IEnumerable<Report> GetAllReportWithoutContent()
	{
		try
		{
			return _db.ReportRepo.GetReportsWithoutContent();
		}
		catch (Exception ex)
		{
			base.Mdl.Logger.Error("GetAllReportWithoutContent error " + ex.Message);
			return null;
		}
	}

	public Report GetReport(long reportId)
	{
		try
		{
			return this._db.ReportRepo.GetReport(reportId);
		}
		catch (Exception ex)
		{
			base.Mdl.Logger.Error("GetReport error " + ex.Message);
			return null;
		}
	}

	/// <summary>
	/// Candidates are tried in order: with "Lap" and "Lap_1" taken, the report is saved as "Lap_2",
	/// and the report's own id goes with each check. Name and update time are written onto the
	/// caller's object before saving.
	/// </summary>
	public Report SetReport(Report report, out string? errMsg)
	{
		errMsg = null;
		try
		{
			string uniqueName = report.Name;
			int suffix = 1;
			while (this._db.ReportRepo.IsReportNameExist(report.Id, uniqueName))
			{
				uniqueName = $"{report.Name}_{suffix++}";
			}
			report.Name = uniqueName;
			report.LastUpdateDateUtc = DateTime.UtcNow;
			return this._db.ReportRepo.SetReport(report);
		}
		catch (Exception ex)
		{
			errMsg = "SetReport error: " + ex.Message;
			base.Mdl.Logger.Error(errMsg);
			return null;
		}
	}

	public Report RenameReport(long reportId, string reportName, out string? err)
	{
		err = null;
		// Arguments are checked before any database call: a non-positive id or a blank name
		// returns null with a message.
		if (reportId <= 0)
		{
			err = "The report is not valid.";
			return null;
		}
		if (string.IsNullOrWhiteSpace(reportName))
		{
			err = "The new report name is empty.";
			return null;
		}
		try
		{
			string uniqueName = reportName;
			int suffix = 1;
			while (_db.ReportRepo.IsReportNameExist(reportId, uniqueName))
			{
				uniqueName = $"{reportName}_{suffix++}";
			}
			reportName = uniqueName;
			Report report = _db.ReportRepo.UpdateReportName(reportId, reportName, DateTime.UtcNow);
			// A null result from the repository is reported through err and returned as null.
			if (report == null)
			{
				err = "Error while renaming the report " + reportName + ".";
			}
			return report;
		}
		catch (Exception ex)
		{
			err = "RenameReport error: " + ex.Message;
			base.Mdl.Logger.Error(err);
			return null;
		}
	}

	public bool DeleteReport(long reportId, out string? errMsg)
	{
		errMsg = null;
		try
		{
			// False with errMsg set means an exception; false without errMsg comes from the
			// repository.
			return _db.ReportRepo.DeleteReport(reportId);
		}
		catch (Exception ex)
		{
			errMsg = "SetReport error: " + ex.Message;
			base.Mdl.Logger.Error(errMsg);
			return false;
		}
	}
}
