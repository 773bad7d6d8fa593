using DevExpress.DataAccess.Wizard.Model;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using DevExpress.Xpf.Reports.UserDesigner.ReportWizard;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Wizards;

namespace LorroRix.Client.View.Helpers
{
    /// <summary>
    /// This class provides services required by custom report wizard throughout its life cycle.
    /// </summary>
    public class WizardCustomizationService : IWizardCustomizationService, IDataSourceWizardCustomizationService
    {
        #region IWizardCustomizationService Members

        /// <summary>
        /// Enables specifying a custom data source wizard that will be launched for creating a data source when 
        /// the standard data source wizard is about to run. This method works similarly to the 
        /// IDataSourceWizardCustomizationService.TryCreateDataSource method. 
        /// </summary>
        /// <param name="model">A data source wizard model.</param>
        /// <param name="dataSource">Obtains a created data source for further data source creation.</param>
        /// <param name="dataMember">Obtains a data member used to bind the created data source.</param>
        /// <returns>Returns true to indicate that a custom wizard creates the data source; otherwise, false.</returns>
        public bool TryCreateDataSource(IDataSourceModel model, out object dataSource, out string dataMember)
        {
            // Returning false with null outputs lets the standard data source wizard run
            // unchanged.
            dataSource = null;
            dataMember = null;
            return false;
        }

        /// <summary>
        /// Enables specifying a custom report wizard that will be launched when a standard report wizard is 
        /// about to run at various stages of its life cycle.
        /// </summary>
        /// <param name="model">A report wizard model.</param>
        /// <param name="report">Obtains a created report for further report creation.</param>
        /// <returns>Returns true to indicate that a custom wizard creates a report; otherwise, false.</returns>
        public bool TryCreateReport(XtraReportModel model, out XtraReport report)
        {
            // Returning false keeps the standard report wizard; no custom report is created here.
            report = null;
            return false;
        }

        #endregion
    }
}
