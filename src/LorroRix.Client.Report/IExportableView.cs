/*
 * Contract for a view that can feed a report. It reports whether it has loaded, returns the report
 * controls it produces, each wrapped in a Result, and supplies its data context.
 */
namespace LorroRix.Client.Report {
    using Atom.Core;
    using DevExpress.XtraReports.UI;
    using LorroRix.Client.ObjectData.PersistenceData.Reports;
    using System.Collections.Generic;

    public interface IExportableView {
        bool IsControlLoaded();
        IEnumerable<Result<XRControl>> GetReportControls();

        DataContextPersistenceDataBase GetViewDataContext();
    }
}
