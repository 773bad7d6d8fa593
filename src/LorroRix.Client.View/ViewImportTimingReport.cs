/*
 * Lets the user choose a timing report file and its file type, and stores both as persistence
 * data. The browse button opens a single-file dialog that starts from the current path, and
 * SaveOptions later reads the path text box and the type selector.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Docking;
using LorroRix.Client.View.Base;
using LorroRix.Client.Report;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.IView.View;
using LorroRix.StaticData;
using System.IO;
using System.Windows;
using Atom.Core.Persistence;

namespace LorroRix.Client.View;

/// <summary>
/// Interaction logic for ViewImportTimingReport.xaml
/// </summary>
public partial class ViewImportTimingReport : ViewWpfDevExpress, IViewImportTimingReport
{
    #region Constructors

    public ViewImportTimingReport()
    {
        InitializeComponent();
    }

    #endregion

    #region Methods

    public override AtomPersistenceData SaveOptions()
    {
        // If no file type is selected, AlkamelAnalysisCSV is saved instead, so the persisted type
        // is never null.
        return new ImportTimingReportPersistenceData
        {
            TimingReportFilePath = this.FilePath.Text,
            TimingReportFileType = this.lwFileType.EditValue is null ? TimingReportFileType.AlkamelAnalysisCSV : (TimingReportFileType)this.lwFileType.EditValue
        };
    }

    protected override ContentItem DockContentFactory()
    {
        return new LayoutPanel();
    }

    private void bBrowseFileAsImport_Click(object sender, RoutedEventArgs e)
    {
        using DXOpenFileDialog dialog = new()
        {
            Multiselect = false,
            OpenFileDialogMode = OpenFileDialogMode.Files
        };

        // A null EditValue becomes an empty string, so the dialog opens with no preset file name.
        string currentPath = this.FilePath.EditValue?.ToString() ?? string.Empty;
        dialog.FileName = currentPath;

        // If the directory cannot be taken from the current path, the dialog falls back to having
        // no initial directory.
        try
        {
            dialog.InitialDirectory = !string.IsNullOrWhiteSpace(currentPath) ? System.IO.Path.GetDirectoryName(currentPath) : string.Empty;
        }
        catch
        {
            dialog.InitialDirectory = string.Empty;
        }

        dialog.RestoreDirectory = true;

        // Only a confirmed dialog replaces the path; cancelling keeps the previous value.
        if (dialog.ShowDialog(this.ViewWindow) == true)
        {
            this.FilePath.EditValue = dialog.FileName;
        }
    }

    #endregion
}
